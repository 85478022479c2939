/*
 * Data access for AdministrationViolationDecision entities; it only passes the unit of work to
 * AbstractDAO and adds no queries.
 */
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.AdministrativeViolation
{
    /// <summary>Постановления по административным правонарушениям</summary>
    public class AdministrationViolationDecisionDAO : AbstractDAO<AdministrationViolationDecision>
    {
        public AdministrationViolationDecisionDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
