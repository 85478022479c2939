/*
 * Reads a view's rows by running the SQL text that a subclass builds from the query parameter and
 * listing the whole result; no arguments are passed, so any {n} in that text stays literal.
 */
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.GTNExpert.Platform.DAL.Common.DAL.Abstract
{
    /// <summary>DAO представления, строки которого читаются запросом GetMainQueryString</summary>
    public abstract class AbstractViewDAO<T> : AbstractDAO<T> where T : class
    {
        protected AbstractViewDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        protected abstract string GetMainQueryString(BaseQueryParam param);

        public override List<T> GetAll(BaseQueryParam param)
        {
            return _unitOfWork.ExecuteQuery<T>(GetMainQueryString(param)).ToList();
        }
    }
}
