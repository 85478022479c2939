/*
 * ГИС ГМП refund with its sent flag, package id and error text.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Возврат ГИС ГМП</summary>
    public class GISGMPRefund
    {
        public long Id { get; set; }
        public bool IsSended { get; set; }
        public string PackageId { get; set; }
        public string ErrorText { get; set; }
    }
}
