/*
 * EF entity in table SmsMessageSet: an SMS identifier, an integer status, the message date and an
 * optional status date.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>СМС-сообщение</summary>
    public class SmsMessage
    {
        public long Id { get; set; }
        public string Identifier { get; set; }
        public int Status { get; set; }
        public DateTime MessageDate { get; set; }
        public DateTime? StatusDate { get; set; }
    }
}
