/*
 * Data contract for an SMS about an ЕПГУ statement status; its three [DataMember] properties carry
 * the PGU id, phone and text.
 */
using System.Runtime.Serialization;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>
    /// СМС о статусе заявления ЕПГУ.
    /// </summary>
    [DataContract]
    public class EPGUStatementStatusForSMSDTO
    {
        [DataMember] public string PguId { get; set; }
        [DataMember] public string Phone { get; set; }
        [DataMember] public string Text { get; set; }
    }
}
