using System.Collections.Generic;
using System.Runtime.Serialization;
using IS.GTNExpert.Core.Data;

namespace IS.GTNExpert.DAL.Common.SMEVServiceReference
{
    /// <summary>
    /// Ответ RequestQuittancesOnListIdentifire: квитанции и Id запроса СМЭВ (вместо ref long?, который теряется в Mono).
    /// </summary>
    [DataContract]
    public class QuittancesOnListIdentifireResult
    {
        [DataMember] public List<GISGMPQuittance> Quittances { get; set; }
        [DataMember] public long? QuestionId { get; set; }
    }
}
