/*
 * Data access for AdmViolation whose DbSetView eagerly loads each violation's decision.
 */
using System.Data.Entity;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.AdministrativeViolation
{
    /// <summary>Административные правонарушения (с постановлением)</summary>
    public class AdministrativeViolationDAO : AbstractDAO<AdmViolation>
    {
        public AdministrativeViolationDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        protected override IQueryable<AdmViolation> DbSetView
        {
            // Include follows the optional foreign key set in GTNExpertContext; a null key leaves
            // the decision null.
            get { return DbSet.Include(x => x.AdministrationViolationDecision); }
        }
    }
}
