/*
 * Reads per-person SMEV results from the table function fnGetLastSMEVResult, either as one sorted
 * list or as a page with a total count. Both methods widen the date range to whole days before
 * passing the inspectorate id and the two dates as query parameters {0} to {2}.
 */
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using IS.GTNExpert.Core.Data.Domain.NSI.Person.Views;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.Platform.Common;
using System;

namespace IS.GTNExpert.DAL.SMEV
{
    public class PersonSmevViewDAO : AbstractDAO<PersonSmevView>
    {
        public PersonSmevViewDAO(UnitOfWorkBase context) : base(context) { }
       
        /// <summary>
        /// A null inspectorate_Id is passed to the function unchanged. Results come back by
        /// CodeInspectorate, then newest MaxResponseDate first.
        /// </summary>
        public List<PersonSmevView> Get(long? inspectorate_Id, DateTime beginDate, DateTime endDate)
        {
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();
            
            var data = _unitOfWork.ExecuteQuery<PersonSmevView>("SELECT * FROM fnGetLastSMEVResult({0},{1},{2}) "+
                                                           "ORDER BY CodeInspectorate ASC,MaxResponseDate DESC ", inspectorate_Id, beginDate, endDate).ToList();
            return data;
        }

        public List<PersonSmevView> GetWithPaging(long? inspectorate_Id, DateTime beginDate, DateTime endDate, int page, int limit, string sort, out int count, string defaultSort, string search)
        {
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();
            string query = "SELECT * FROM fnGetLastSMEVResult({0},{1},{2})";
            // search is appended as SQL text after "Where 1=1", so it must begin with a connector
            // such as AND. The count query and the page query share this filtered text.
            if (!string.IsNullOrWhiteSpace(search)) query += " Where 1=1 " + search;

            // A blank sort falls back to defaultSort. The count runs over the unpaged query, so it
            // covers every filtered row, not just the page.
            if (string.IsNullOrWhiteSpace(sort)) sort = defaultSort;
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" +
                                                 query + ") t", inspectorate_Id, beginDate, endDate).First();


            var data = _unitOfWork.ExecuteQuery<PersonSmevView>(GetPaging(query, page, limit, sort),inspectorate_Id, beginDate, endDate).ToList();

            return data;
        }
     
    }
}
