/*
 * ГИС ГМП charge carrying PGU id and SupplierBillID, and tracking whether it was sent, in which
 * package, when it changed, and any error text.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Начисление ГИС ГМП</summary>
    public class GISGMPCharge
    {
        public long Id { get; set; }
        public string PguId { get; set; }
        public string SupplierBillID { get; set; }
        public bool IsSended { get; set; }
        public string PackageId { get; set; }
        public DateTime? PackageDate { get; set; }
        public DateTime? ChangeDate { get; set; }
        public string ErrorText { get; set; }
    }
}
