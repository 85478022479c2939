using System.Runtime.Serialization;

namespace IS.GTNExpert.Core.Model
{
    /// <summary>
    /// Сообщение (статус) по заявлению ЕПГУ для отправки через СМЭВ 3.
    /// </summary>
    [DataContract]
    public class MessageDTO
    {
        [DataMember] public string PguId { get; set; }
        [DataMember] public long StatusCode { get; set; }
        [DataMember] public string Text { get; set; }
    }
}
