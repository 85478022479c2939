/*
 * Data access for SmsMessage records, built on a generic base class bound to a unit of work. Its
 * query picks messages that are still awaiting a final delivery status.
 */
using IS.GTNExpert.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Core.Data.Consts;
using IS.GTNExpert.Platform.DAL.Common;
using System.Transactions;
using IS.GTNExpert.Core.Data.Consts.Sms;

namespace IS.GTNExpert.DAL.SMEV
{
    public class SmsMessageDAO : AbstractDAO<SmsMessage>
    {
        public SmsMessageDAO(UnitOfWorkBase uow) : base(uow)
        {
        }

        /// <summary>
        /// Возвращает cписок сообщений с сортировкой по дате для запроса статуса
        /// </summary>
        /// <param name="maxDays">Макисмальный период запроса статуса, дней</param>
        /// <param name="maxCount">Макисмальное кол-во сообщений для проверки</param>
        /// <returns>Cписок сообщений для запроса статуса</returns>
        public List<SmsMessage> GetMessagesForStatusRequest(int maxDays, int maxCount)
        {
            try
            {
                // The cutoff is counted from today's midnight. With maxDays = 3 it covers the last
                // three full days plus today.
                DateTime fromDate = DateTime.Today.AddDays(-maxDays);
                // Only messages with an identifier can be queried for status. Sorting oldest first
                // before Take means the oldest are checked first when more than maxCount match.
                return DbSetView.Where(x => (x.Status == SmsStatusConsts.SENT
                                            || x.Status == SmsStatusConsts.QUEUED
                                             || x.Status == SmsStatusConsts.DIRECTED)
                                             && x.MessageDate >= fromDate
                                             && x.Identifier != null)
                                 .OrderBy(x => x.MessageDate).Take(maxCount).ToList();
            }
            catch (Exception ex)
            {
                // Any failure is rewrapped with the current method's name as the message.
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }
    }
}
