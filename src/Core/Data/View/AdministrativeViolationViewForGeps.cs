using System;
using System.Runtime.Serialization;

namespace IS.GTNExpert.Core.Data.View
{
    /// <summary>
    /// Постановление для уведомления нарушителя через ГЭПС об оплате штрафа.
    /// </summary>
    [DataContract]
    public class AdministrativeViolationViewForGeps
    {
        [DataMember] public long? Person_Id { get; set; }
        [DataMember] public string Number { get; set; }
        [DataMember] public DateTime? DecisionDate { get; set; }
        [DataMember] public decimal? Sum { get; set; }
    }
}
