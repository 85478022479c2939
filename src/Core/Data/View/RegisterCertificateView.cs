using System;
using System.Runtime.Serialization;

namespace IS.GTNExpert.Core.Data.View
{
    /// <summary>
    /// Удостоверение для уведомления владельца через ГЭПС о сроке действия.
    /// </summary>
    [DataContract]
    public class RegisterCertificateView
    {
        [DataMember] public long? Person_Id { get; set; }
        [DataMember] public string Number { get; set; }
        [DataMember] public DateTime? EndDate { get; set; }
    }
}
