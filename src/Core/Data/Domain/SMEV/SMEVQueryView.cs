/*
 * Row of the СМЭВ query view: when the query was made, whether a result arrived and was shown, and
 * the optional person, inspector, inspectorate, inspectorate code and MaxResponseDate.
 */
using System;

namespace IS.GTNExpert.Core.Data.Domain.SMEV
{
    /// <summary>Строка представления запросов СМЭВ (vwSMEVQuery)</summary>
    public class SMEVQueryView
    {
        public long Id { get; set; }
        public DateTime QueryDate { get; set; }
        public bool IsGotResult { get; set; }
        public bool IsShowed { get; set; }
        public long? Person_Id { get; set; }
        public long? Inspector_Id { get; set; }
        public long? Inspectorate_Id { get; set; }
        public int? CodeInspectorate { get; set; }
        public DateTime? MaxResponseDate { get; set; }
    }
}
