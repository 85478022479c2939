/*
 * Entity for one logged SMEV request: its key, URL, request type and optional query time.
 */
using System;

namespace IS.GTNExpert.Platform.Core.Data
{
    /// <summary>Журнал запросов СМЭВ</summary>
    public class SmevLog
    {
        public long Id { get; set; }
        public string Url { get; set; }
        public string Type { get; set; }
        public DateTime? DateQuery { get; set; }
    }
}
