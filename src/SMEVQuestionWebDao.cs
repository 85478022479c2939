/*
 * Extends SMEVQuestionDAO with paged reads for grids and a status line about pending payment
 * requests. One paging overload filters, counts and pages a person's questions in memory. The
 * other builds SQL over vwSMEVQuery, runs a COUNT(*) wrapper of the same SQL for the total, then
 * fetches one page through GetPaging with the same positional arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Domain.SMEV;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data.Consts;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.SMEV
{
    public class SMEVQuestionWebDao : SMEVQuestionDAO
    {
        public SMEVQuestionWebDao(UnitOfWorkBase context) : base(context) { }

        public List<SMEVQuestion> GetWithPaging(long person_Id, int start, int limit, string sort,
                                                out int count, string defaultSort,
                                                Dictionary<string, SearchItem> search,
                                                Dictionary<string, string> searchType)
        {
            var list = GetAll(person_Id);

            // count is taken after filtering but before Skip/Take, so it is the number of matches
            // rather than the page size.
            list = list.WhereDynamic(search, searchType).ToList();
            count = list.Count;
            // For example, start 20 and limit 10 return items 21 to 30 of the sorted list.
            list = list.OrderDynamic(sort, defaultSort).Skip(start).Take(limit).ToList();
            return list;
        }

        public List<SMEVQueryView> GetWithPaging(long? inspectorare_Id, DateTime beginDate, DateTime endDate,
            bool IsOnlyCurrentInspectorsQueries, long? inspector_Id, int page, int limit, string sort, string search,
            out int count)
        {
            string sql = null;

            // Widening to whole days keeps queries made late on the end date inside the range.
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // An empty sort falls back to QueryDate so the paging query always has an order.
            if (string.IsNullOrWhiteSpace(sort))
            {
                sort = "QueryDate";
            }

            if (!IsOnlyCurrentInspectorsQueries)
            {
                // The {0} is NULL test lets a null inspectorare_Id switch off the inspectorate
                // filter.
                sql = @"SELECT * FROM [vwSMEVQuery] WHERE ({0} is NULL OR Inspectorate_Id = {0}) AND QueryDate BETWEEN {1} AND {2}";
                if (!string.IsNullOrWhiteSpace(search))
                {
                    // search is appended as raw SQL after the date condition, so it must supply
                    // its own leading AND.
                    sql += search;
                }

                // Counting the unpaged query gives the total for the grid; the arguments fill {0}
                // to {2} in order.
                count = _unitOfWork.ExecuteQuery<int>(@"SELECT COUNT(*) FROM (" + sql + ") t", inspectorare_Id,
                                                      beginDate, endDate).First();

                return _unitOfWork.ExecuteQuery<SMEVQueryView>(GetPaging(sql, page, limit, sort), inspectorare_Id,
                                                               beginDate, endDate).ToList();
            }

            // The same filter narrowed to one inspector as {3}; in SQL a null inspector_Id matches
            // no rows here.
            sql =
                @"SELECT * FROM [vwSMEVQuery] WHERE ({0} is NULL OR Inspectorate_Id = {0}) AND QueryDate BETWEEN {1} AND {2} AND Inspector_Id={3}";

            if (!string.IsNullOrWhiteSpace(search))
            {
                sql += search;
            }

            count = _unitOfWork.ExecuteQuery<int>(@"SELECT COUNT(*) FROM (" + sql + ") t", inspectorare_Id, beginDate,
                                                  endDate, inspector_Id).First();

            return _unitOfWork.ExecuteQuery<SMEVQueryView>(GetPaging(sql, page, limit, sort), inspectorare_Id,
                                                           beginDate, endDate, inspector_Id).ToList();
        }

        public string GISGMPPaymentQueryForInspector(long inspectorId)
        {
            int countSmev = GetCountQueryGisGmpRequest("ГИС ГМП Платежи", inspectorId, false);

            // A zero count gives the "no unprocessed requests" text, otherwise the number, e.g. 3
            // yields "...Платежи: 3".
            return "Количество запросов в обработке. Платежи: " + (countSmev != 0 ? countSmev.ToString() : "необработанных запросов нет");
        }
    }
}
