using System;

namespace IS.GTNExpert.Platform.Common
{
    /// <summary>
    /// Работа с датами
    /// </summary>
    public static class DateHelper
    {
        /// <summary>Самая ранняя дата данных системы</summary>
        public static DateTime GtnBeginDate { get; } = new DateTime(2000, 1, 1);

        /// <summary>Начало дня (00:00:00)</summary>
        public static DateTime StartOfDay(this DateTime date)
        {
            return date.Date;
        }

        /// <summary>Конец дня (23:59:59.997 — последнее значение, различимое в SQL Server datetime)</summary>
        public static DateTime EndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddMilliseconds(-3);
        }

        /// <summary>Начало дня; null для null</summary>
        public static DateTime? StartOfDay(this DateTime? date)
        {
            return date?.StartOfDay();
        }

        /// <summary>Конец дня; null для null</summary>
        public static DateTime? EndOfDay(this DateTime? date)
        {
            return date?.EndOfDay();
        }
    }
}
