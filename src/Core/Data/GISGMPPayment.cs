/*
 * ГИС ГМП payment carrying SupplierBillID and payer identifier, with optional payment date and
 * amount.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Платёж ГИС ГМП</summary>
    public class GISGMPPayment
    {
        public long Id { get; set; }
        public string PayerIdentifier { get; set; }
        public string SupplierBillID { get; set; }
        public DateTime? PaymentDate { get; set; }
        public decimal? Amount { get; set; }
    }
}
