using System;
using System.Collections.Generic;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Domain.SMEV;

namespace IS.GTNExpert.DAL.SMEV
{
    /// <summary>
    /// Интерфейс DAO класса логирования запросов в SMEV.
    /// </summary>
    public interface ISMEVLogDAO
    {
        /// <summary>
        /// Удаление старых строк лога.
        /// </summary>
        /// <param name="age">Возраст строк в днях.</param>
        /// <returns>Количество удаленных строк.</returns>
        long DeleteOutdatedEntities(long age);

        /// <summary>
        /// Получить статистику использования СМЭВ.
        /// </summary>
        /// <param name="beginDate">Дата начала.</param>
        /// <param name="endDate">Дата окончания.</param>
        /// <returns>Список статистических данных по СМЭВ.</returns>
        List<SMEVStatisticView> GetStatistic(DateTime beginDate, DateTime endDate);

        /// <summary>
        /// Возвращает кол-во записей в журнале
        /// </summary>
        long GetCount();

        /// <summary>
        /// Получить записи журнала по интервалу дат(формирования)
        /// </summary>
        /// <param name="beginDate">дата начала(формирования) записи журнала</param>
        /// <param name="endDate">дата окончания(формирования) записи журнала</param>
        List<SmevLog> GetByPeriod(DateTime? beginDate, DateTime? endDate);
    }
}
