/*
 * Reads and prunes the SMEV request log: per-URL-and-type counts over whole days, a total row
 * count, a date-range filter, and deletion of entries older than a given number of days. Queries
 * use this instance's unit of work, but deletion opens a fresh unit of work for each batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;
using MediatorDomain = IS.GTNExpert.Platform.Core.Data.Domain.SMEV;

namespace IS.GTNExpert.DAL.SMEV
{
    /// <summary>
    /// Журнал запросов СМЭВ
    /// (Слой доступа к данным)
    /// </summary>
    public class SMEVLogDAO : AbstractDAO<SmevLog>, ISMEVLogDAO
    {
        public SMEVLogDAO(UnitOfWorkBase context) 
            : base(context)
        { }

        /// <summary>
        /// Получение статистики по запросам СМЭВ (статистический отчет)
        /// </summary>
        /// <param name="beginDate">Дата начала периода запроса</param>
        /// <param name="endDate">Дата окончания периода запроса</param>
        /// <returns>Статистику по запросам СМЭВ</returns>
        public List<MediatorDomain.SMEVStatisticView> GetStatistic(DateTime beginDate, DateTime endDate)
        {
            // The dates are widened to whole days, so BETWEEN, which includes both ends, also
            // counts requests made later on the end date.
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // Each result row is one Url and Type pair, with CountQuery holding the number of log
            // ids for that pair in the period.
            return _unitOfWork.ExecuteQuery<MediatorDomain.SMEVStatisticView>(
                @"SELECT [Url],[Type],COUNT(Id) AS CountQuery FROM SmevLogSet WHERE [DateQuery] BETWEEN {0} AND {1} GROUP BY [Url],[Type]", beginDate, endDate).ToList();
        }

        /// <summary>
        /// Удалить устаревшие запросы
        /// </summary>
        /// <param name="age">Возраст запросов</param>
        /// <returns>Количество удаленных записей</returns>
        public long DeleteOutdatedEntities(long age)
        {
            // Age is in days, measured back from local time now, so an age of 30 deletes entries
            // dated more than 30 days ago.
            var deleteDate = DateTime.Now.AddDays(-age);
            var deleteCount = 0;

            while (true)
            {
                // Each batch gets its own unit of work, so a failed save stops the loop but leaves
                // earlier batches deleted.
                using (var unitOfWork = new UnitOfWork(false))
                {
                    var smevLogDAO = new SMEVLogDAO(unitOfWork);

                    // Rows are taken 100 at a time: 250 old rows are removed as 100, 100 and 50,
                    // then an empty batch ends the loop and 250 is returned.
                    var forRemove = smevLogDAO.DbSet.Where(x => x.DateQuery < deleteDate).Take(100).ToList();

                    if (forRemove.Count == 0)
                        break;

                    deleteCount += forRemove.Count;

                    foreach (var log in forRemove)
                        smevLogDAO.DbSet.Remove(log);   

                    unitOfWork.SaveChanges();
                }
            }

            return deleteCount; 
        }

        /// <summary>
        /// Получить количество записей
        /// </summary>
        public long GetCount()
        {
            return DbSet.Count();
        }

        /// <summary>
        /// Поиск по периоду
        /// </summary>
        /// <param name="beginDate">Дата начала</param>
        /// <param name="endDate">Дата окончания</param>
        /// <returns>Найденные записи</returns>
        public List<SmevLog> GetByPeriod(DateTime? beginDate, DateTime? endDate)
        {
            try
            {
                // Rows with no DateQuery are always left out, even with no bounds, and both bounds
                // are inclusive, with no widening to whole days.
                IQueryable<SmevLog> query = DbSetView.Where(x => x.DateQuery != null);

                if (beginDate.HasValue)
                {
                    query = query.Where(x => x.DateQuery >= beginDate);
                }

                if(endDate.HasValue)
                {
                    query = query.Where(x => x.DateQuery <= endDate);
                }

                return query.ToList();
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the method name and the original exception as the
                // inner one.
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), ex);
            }
        }
    }
}
