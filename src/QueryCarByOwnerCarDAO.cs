/*
 * Limits car rows to those of one owner query by overriding the get-all query to keep only rows
 * with the requested QueryCarByOwner_Id.
 */
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Infrastructure.ParamQuery.Smev;
using IS.GTNExpert.Platform.DAL.Common;
using System;
using System.Linq;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.GTNExpert.DAL.SMEV
{
    public class QueryCarByOwnerCarDAO : AbstractDAO<QueryCarByOwnerCar>
    {
        public QueryCarByOwnerCarDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork)
        {
        }

        protected override IQueryable<QueryCarByOwnerCar> GetAllQueryMain(BaseQueryParam param)
        {
            // Another parameter type, or a missing QueryCarByOwner_Id, throws. Callers must pass a
            // QueryCarByOwnerCarQueryParam with the id set.
            if (!(param is QueryCarByOwnerCarQueryParam))
            {
                throw new Exception("Параметры не является QueryCarByOwnerCarQueryParam.");
            }
            var querryParam = param as QueryCarByOwnerCarQueryParam;
            if (!querryParam.QueryCarByOwner_Id.HasValue)
            {
                throw new Exception("В параметрах отсутствует идентификатор запроса");
            }
            var res = DbSetView.Where(x => x.QueryCarByOwner_Id == querryParam.QueryCarByOwner_Id);
            return res;
        }
    }
}
