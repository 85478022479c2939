/*
 * Carries an optional start and end date for selecting register records over a period.
 */
using System;

namespace IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>Параметры выборки реестра за период</summary>
    public class RegisterQueryParam : BaseQueryParam
    {
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
