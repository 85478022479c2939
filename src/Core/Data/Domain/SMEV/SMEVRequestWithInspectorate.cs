/*
 * СМЭВ request joined with the data of its inspectorate: request type and date plus the
 * inspectorate's long name, code and OKTMO code.
 */
using System;

namespace IS.GTNExpert.Core.Data.Domain.SMEV
{
    /// <summary>Запрос СМЭВ с данными инспекции</summary>
    public class SMEVRequestWithInspectorate
    {
        public long Id { get; set; }
        public string Type { get; set; }
        public DateTime QueryDate { get; set; }
        public string LongInspectorateName { get; set; }
        public int? InspectorateCode { get; set; }
        public string OktmoCode { get; set; }
    }
}
