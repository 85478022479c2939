/*
 * ГИС ГМП receipt for a SupplierBillID and payer identifier, with optional creation date and
 * balance.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Квитанция ГИС ГМП</summary>
    public class GISGMPQuittance
    {
        public long Id { get; set; }
        public string PayerIdentifier { get; set; }
        public string SupplierBillID { get; set; }
        public DateTime? CreationDate { get; set; }
        public decimal? Balance { get; set; }
    }
}
