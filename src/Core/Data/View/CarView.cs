using System;
using System.Runtime.Serialization;

namespace IS.GTNExpert.Core.Data.View
{
    /// <summary>
    /// Машина для уведомления владельца через ГЭПС о техосмотре.
    /// </summary>
    [DataContract]
    public class CarView
    {
        [DataMember] public long? Person_Id { get; set; }
        [DataMember] public string RegNumber { get; set; }
        [DataMember] public DateTime? CheckupDate { get; set; }
    }
}
