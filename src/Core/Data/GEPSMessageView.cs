/*
 * Row of the ГЭПС message register view, with optional message and status dates.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Строка реестра сообщений ГЭПС (vwGEPSMessage)</summary>
    public class GEPSMessageView
    {
        public long Id { get; set; }
        public DateTime? MessageDate { get; set; }
        public DateTime? StatusDate { get; set; }
    }
}
