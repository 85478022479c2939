/*
 * Decision on an administrative violation, recording whether it was moved to FSSP and the optional
 * transfer date.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Постановление по административному правонарушению</summary>
    public class AdministrationViolationDecision
    {
        public long Id { get; set; }
        public bool IsMovedToFSSP { get; set; }
        public DateTime? FSSPTransferDate { get; set; }
    }
}
