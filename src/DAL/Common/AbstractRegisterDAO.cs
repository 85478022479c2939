/*
 * Base DAO for registers: a subclass supplies view name, date column, sort clause and title, and
 * GetRegister builds raw SQL from them to fetch rows in a date range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.Common
{
    /// <summary>DAO реестра: строки представления viewName за период по полю dateType</summary>
    public abstract class AbstractRegisterDAO<T> : AbstractDAO<T> where T : class
    {
        protected AbstractRegisterDAO(UnitOfWork unitOfWork) : base(unitOfWork) { }

        protected abstract string dateType { get; }
        protected abstract string registerName { get; }
        protected abstract string viewName { get; }
        protected abstract string orderBy { get; }

        /// <summary>Название реестра</summary>
        public string RegisterName
        {
            get { return registerName; }
        }

        /// <summary>Строки реестра с начала дня beginDate до конца дня endDate</summary>
        public List<T> GetRegister(DateTime beginDate, DateTime endDate)
        {
            // View, column and sort names are concatenated into the SQL text; only the two dates
            // go in as parameters {0} and {1}. BETWEEN is inclusive, so beginDate = endDate = 1
            // March returns all of that day from StartOfDay to EndOfDay.
            return _unitOfWork.ExecuteQuery<T>("SELECT * FROM " + viewName + " WHERE " + dateType + " BETWEEN {0} AND {1} ORDER BY " + orderBy,
                                               beginDate.StartOfDay(), endDate.EndOfDay()).ToList();
        }
    }
}
