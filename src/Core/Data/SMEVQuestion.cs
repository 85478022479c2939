/*
 * Entity for one SMEV request and its outcome. It holds the query text and XML, external
 * identifiers, result flags and texts, and optional links to a person, operation, revision and
 * inspector. EF stores it in table SMEVQuestionSet.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Запрос в СМЭВ</summary>
    public class SMEVQuestion
    {
        public long Id { get; set; }
        public string Type { get; set; }
        public DateTime QueryDate { get; set; }
        public string Question { get; set; }
        public string QueryXML { get; set; }
        public string SMEVIdentifire { get; set; }
        public string GisGmpID { get; set; }
        public string PguId { get; set; }
        public bool IsGotResult { get; set; }
        public bool IsShowed { get; set; }
        public string ResultText { get; set; }
        public string ShortResultText { get; set; }
        public string ResultXml { get; set; }
        public long? Person_Id { get; set; }
        public long? Operation_Id { get; set; }
        public long? Revision_Id { get; set; }
        /// <summary>
        /// Foreign key for Inspector, declared optional in GTNExpertContext; null leaves Inspector
        /// unset.
        /// </summary>
        public long? Inspector_Id { get; set; }
        public Inspector Inspector { get; set; }
    }
}
