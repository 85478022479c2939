/*
 * Builds the main SQL for reading vwSmsMessage through AbstractViewDAO, filtering on StatusDate
 * rather than the MessageDate used by SmsMessageViewDAO. The parameter must be a
 * RegisterQueryParam, since any other type leaves query null and the next line throws.
 */
using System;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data.Consts;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.Platform.DAL.Common.DAL.Abstract;

namespace IS.GTNExpert.DAL.SMEV
{
    public class SmsMessageViewNewDAO : AbstractViewDAO<SmsMessageView>
    {
        public SmsMessageViewNewDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        protected override string GetMainQueryString(BaseQueryParam param)
        {
            RegisterQueryParam query = param as RegisterQueryParam;

            var beginDate = query.StartDate.StartOfDay() ?? DateHelper.GtnBeginDate;
            // Missing bounds fall back to DateHelper.GtnBeginDate and the current time, so an
            // empty filter covers everything up to now.
            var endDate = query.EndDate.EndOfDay() ?? DateTime.Now;

            var sql = _unitOfWork.BuildQueryString(@"SELECT * 
                                                     FROM vwSmsMessage
                                                     WHERE StatusDate BETWEEN {0} AND {1}", beginDate, endDate);

            return sql;
        }
    }
}
