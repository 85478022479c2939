/*
 * Overrides DbSetView so queries built on it eagerly load each owner query's QueryCarByOwnerCar
 * collection through Entity Framework Include.
 */
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;
using System.Linq;
using System.Data.Entity;

namespace IS.GTNExpert.DAL.SMEV
{
    public class QueryCarByOwnerDAO : AbstractDAO<QueryCarByOwner>
    {
        public QueryCarByOwnerDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork)
        {
        }

        protected override IQueryable<QueryCarByOwner> DbSetView
        {
            get { return base.DbSetView.Include(x => x.QueryCarByOwnerCar); }
        }
    }
}
