/*
 * Gives Inspector entities the base DAO's read, add and delete operations on a given unit of work.
 */
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.NSI
{
    /// <summary>Инспекторы</summary>
    public class InspectorDAO : AbstractDAO<Inspector>
    {
        public InspectorDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
