/*
 * Row shape for the last СМЭВ request per person over a period, with its type, whether an answer
 * came, short result text, inspectorate code and MaxResponseDate.
 */
using System;

namespace IS.GTNExpert.Core.Data.Domain.NSI.Person.Views
{
    /// <summary>Последний запрос СМЭВ по лицу за период (fnGetLastSMEVResult)</summary>
    public class PersonSmevView
    {
        public long Id { get; set; }
        public long Person_Id { get; set; }
        public string Type { get; set; }
        public bool IsGotResult { get; set; }
        public string ShortResultText { get; set; }
        public int? CodeInspectorate { get; set; }
        public DateTime? MaxResponseDate { get; set; }
    }
}
