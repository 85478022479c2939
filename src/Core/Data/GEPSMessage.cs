/*
 * ГЭПС message record: template, send channel, parameters, the person and object it concerns,
 * dates, status, result text, and optional links to an SMS and a СМЭВ question.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Сообщение ГЭПС</summary>
    public class GEPSMessage
    {
        public long Id { get; set; }
        public long? GEPSTemplate_Id { get; set; }
        /// <summary>
        /// Channel values are the GEPSAdapterTypeEnum codes, 1 for the ЕПГУ personal account and 2
        /// for SMS.
        /// </summary>
        public long? GEPSAdapterType_Id { get; set; }
        public int? SendType { get; set; }
        public string Params { get; set; }
        public string Identifier { get; set; }
        public string ObjectKey { get; set; }
        public long? Person_Id { get; set; }
        public DateTime? MessageDate { get; set; }
        public DateTime? StatusDate { get; set; }
        public int? GEPSStatus { get; set; }
        public string ResultText { get; set; }
        public long? SmsMessage_Id { get; set; }
        public long? SMEVQuestion_Id { get; set; }
        public SMEVQuestion SMEVQuestion { get; set; }
    }
}
