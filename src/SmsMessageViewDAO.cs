/*
 * Register DAO for vwSmsMessage: it supplies the view name, date column, ordering and register
 * name to AbstractRegisterDAO and adds a date-range read. Deleting through it throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data.Consts;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.SMEV
{
    public class SmsMessageViewDAO : AbstractRegisterDAO<SmsMessageView>
    {
        public SmsMessageViewDAO(UnitOfWork context)
            : base(context)
        {
        }

        protected override string dateType
        {
            get { return "MessageDate"; }
        }

        protected override string registerName
        {
            get { return LogReportConsts.RegisterSms; }
        }

        protected override string viewName
        {
            get { return "vwSmsMessage"; }
        }

        protected override string orderBy
        {
            get { return "MessageDate"; }
        }

        public override void Delete(long id)
        {
            throw new NotSupportedException();
        }

        public List<SmsMessageView> Get(DateTime? startDate, DateTime? endDate)
        {
            // Both bounds are widened to whole days before querying.
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // ISNULL compares the column with itself when a bound is null, leaving that side open;
            // e.g. only endDate set returns all messages up to the end of that day, ordered by
            // MessageDate.
            return _unitOfWork.ExecuteQuery<SmsMessageView>("SELECT * FROM " + viewName + " WHERE " + dateType + " BETWEEN ISNULL({0}, " + dateType + ") AND ISNULL({1}, " + dateType + ") ORDER BY " + orderBy, startDate, endDate).ToList();
        }
    }
}
