using System.Collections.Generic;
using System.Runtime.Serialization;
using IS.GTNExpert.Core.Data;

namespace IS.GTNExpert.DAL.Common.SMEVServiceReference
{
    /// <summary>
    /// Ответ RequestPaymentsOnListIdentifire: платежи и Id запроса СМЭВ (вместо out long?, который теряется в Mono).
    /// </summary>
    [DataContract]
    public class PaymentsOnListIdentifireResult
    {
        [DataMember] public List<GISGMPPayment> Payments { get; set; }
        [DataMember] public long? QuestionId { get; set; }
    }
}
