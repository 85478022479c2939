/*
 * Row of database view vwSmsMessage, as mapped in GTNExpertContext, with message date and optional
 * status date.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Строка реестра СМС (vwSmsMessage)</summary>
    public class SmsMessageView
    {
        public long Id { get; set; }
        public DateTime MessageDate { get; set; }
        public DateTime? StatusDate { get; set; }
    }
}
