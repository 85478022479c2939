/*
 * Supplies the base register DAO with the view name vwGEPSMessage, MessageDate as both the date
 * field and the order column, and LogReportConsts.RegisterGEPS as the register name.
 */
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.Core.Data.Consts;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.SMEV
{
    public class GEPSMessageViewDAO : AbstractRegisterDAO<GEPSMessageView>
    {
        public GEPSMessageViewDAO(UnitOfWork context)
            : base(context) { }

        protected override string dateType
        {
            get { return "MessageDate"; }
        }

        protected override string registerName
        {
            get { return LogReportConsts.RegisterGEPS; }
        }

        protected override string viewName
        {
            get { return "vwGEPSMessage"; }
        }

        protected override string orderBy
        {
            get { return "MessageDate"; }
        }
    }
}
