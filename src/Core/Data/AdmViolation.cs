/*
 * Administrative violation record, optionally linked to its decision through
 * AdministrationViolationDecision_Id and the navigation property.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Административное правонарушение</summary>
    public class AdmViolation
    {
        public long Id { get; set; }
        public long? AdministrationViolationDecision_Id { get; set; }
        public AdministrationViolationDecision AdministrationViolationDecision { get; set; }
    }
}
