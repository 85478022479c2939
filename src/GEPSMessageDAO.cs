/*
 * Reads GEPS message rows through lookups that return the first match or null, blanks a message's
 * fields, and runs two daily quota checks. Both checks count today's messages for one adapter type
 * by MessageDate. They test the all-persons cap before the per-person cap. They report the cap
 * that was hit through the out parameter, which is 0 when none was.
 */
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts.SMEV;
using IS.GTNExpert.DAL.AdministrativeViolation;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.Platform.Common;
using System;
using System.Linq;

namespace IS.GTNExpert.DAL.SMEV
{
    public class GEPSMessageDAO : AbstractDAO<GEPSMessage>
    {
        public GEPSMessageDAO(UnitOfWork uow) : base(uow) { }

        /// <summary>
        /// Nulls the listed properties on the passed instance and returns that same object. Nothing
        /// is saved here, so persisting the change is left to the caller.
        /// </summary>
        public GEPSMessage ClearFields(GEPSMessage message)
        {
            message.Params = null;
            message.SendType = null;
            message.Identifier = null;
            message.ObjectKey = null;
            message.SMEVQuestion_Id = null;
            message.Person_Id = null;
            message.GEPSTemplate_Id = null;
            message.MessageDate = null;
            message.StatusDate = null;
            message.GEPSStatus = null;
            message.ResultText = null;

            return message;
        }

        /// <summary>
        /// Matches through the related SMEVQuestion's SMEVIdentifire and returns null when no row
        /// matches.
        /// </summary>
        public GEPSMessage GetByIdentifier(string SMEVIdentifier)
        {
            return DbSetView.Where(x => x.SMEVQuestion.SMEVIdentifire == SMEVIdentifier).FirstOrDefault();
        }

        /// <summary>
        /// All three keys must match; the enum is compared by its long value against
        /// GEPSAdapterType_Id.
        /// </summary>
        public GEPSMessage GetMessage(long template_Id, GEPSAdapterTypeEnum adapterType, string objectKey)
        {
            return DbSetView.Where(x => x.GEPSTemplate_Id == template_Id
                                            && x.GEPSAdapterType_Id == (long)adapterType
                                            && x.ObjectKey == objectKey).FirstOrDefault();
        }

        /// <summary>
        /// Returns the message linked to the given SMS message id, or null.
        /// </summary>
        public GEPSMessage GetBySmsId(long smsMessage_Id)
        {
            return DbSetView.Where(x => x.SmsMessage_Id == smsMessage_Id).FirstOrDefault();
        }

        /// <summary>
        /// The caller supplies the caps. The day runs from StartOfDay to EndOfDay of the local
        /// current time, both ends inclusive. For example, with a daily cap of 100 and 100 messages
        /// already dated today, it returns GlobalLimit with gepsLimit 100 and skips the per-person
        /// count. A cap of 0 always trips GlobalLimit, since any count is &gt;= 0.
        /// </summary>
        public GEPSLimitCheckResultEnum CheckSmevMessageLimit(long person_Id, GEPSAdapterTypeEnum adapterType, int gepsMaxMessagePerDay, int gepsMaxMessagePerPersonPerDay, out int gepsLimit)
        {
            var NowDate = DateTime.Now;
            DateTime startOfDay = NowDate.StartOfDay();
            DateTime endOfDay = NowDate.EndOfDay();
            int countTask = DbSetView.Where(x => x.GEPSAdapterType_Id == (long)adapterType
                                                 && x.MessageDate >= startOfDay && x.MessageDate <= endOfDay)
                                      .Count();
            if (countTask >= gepsMaxMessagePerDay)
            {
                gepsLimit = gepsMaxMessagePerDay;
                return GEPSLimitCheckResultEnum.GlobalLimit;
            }

            int countTaskPerson = DbSetView.Where(x => x.GEPSAdapterType_Id == (long)adapterType
                                                       && x.MessageDate >= startOfDay && x.MessageDate <= endOfDay
                                                       && x.Person_Id == person_Id)
                                            .Count();
            if (countTaskPerson >= gepsMaxMessagePerPersonPerDay)
            {
                gepsLimit = gepsMaxMessagePerPersonPerDay;
                return GEPSLimitCheckResultEnum.PersonLimit;
            }

            gepsLimit = 0;
            return GEPSLimitCheckResultEnum.NoLimit;
        }

        /// <summary>
        /// Runs the same two-step check for the Sms adapter only. The caps come from region options
        /// 340 and 341, read through a RegionOptionDAO on the same unit of work.
        /// </summary>
        public GEPSLimitCheckResultEnum CheckSmsMessageLimit(long person_Id, out int gepsLimit)
        {
            var NowDate = DateTime.Now;
            DateTime startOfDay = NowDate.StartOfDay();
            DateTime endOfDay = NowDate.EndOfDay();



            var regionOptionDAO = new RegionOptionDAO(_unitOfWork);
            string gsmPerDayString = regionOptionDAO.Get(340).ValueData;
            int gsmMaxMessagePerDay = 0;
            // TryParse leaves 0 on text it cannot parse, so a non-numeric value and an explicit 0
            // both lead to the exception below.
            int.TryParse(gsmPerDayString, out gsmMaxMessagePerDay);

            if (gsmMaxMessagePerDay == 0)
                 throw new ApplicationException("Не задан лимит сообщений СМС в день!");



            string gsmPerPersonPerDayString = regionOptionDAO.Get(341).ValueData;
            int gsmMaxMessagePerPersonPerDay = 0;
            int.TryParse(gsmPerPersonPerDayString, out gsmMaxMessagePerPersonPerDay);

            if (gsmMaxMessagePerPersonPerDay == 0)
                throw new ApplicationException("Не задан лимит сообщений СМС в день по лицу!");



            // Counting starts only after both caps pass validation, so a bad option fails even
            // when no message has been sent today.
            int countTask = DbSetView.Where(x => x.GEPSAdapterType_Id == (long)GEPSAdapterTypeEnum.Sms
                                                 && x.MessageDate >= startOfDay && x.MessageDate <= endOfDay)
                                      .Count();
            if (countTask >= gsmMaxMessagePerDay)
            {
                gepsLimit = gsmMaxMessagePerDay;
                return GEPSLimitCheckResultEnum.GlobalLimit;
            }

            int countTaskPerson = DbSetView.Where(x => x.GEPSAdapterType_Id == (long)GEPSAdapterTypeEnum.Sms
                                                       && x.MessageDate >= startOfDay && x.MessageDate <= endOfDay
                                                       && x.Person_Id == person_Id)
                                            .Count();
            if (countTaskPerson >= gsmMaxMessagePerPersonPerDay)
            {
                gepsLimit = gsmMaxMessagePerPersonPerDay;
                return GEPSLimitCheckResultEnum.PersonLimit;
            }

            gepsLimit = 0;
            return GEPSLimitCheckResultEnum.NoLimit;
        }
    }
}
