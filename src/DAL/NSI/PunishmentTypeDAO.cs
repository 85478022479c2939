/*
 * Gives PunishmentType entities the base DAO's read, add and delete operations on a given unit of
 * work.
 */
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.NSI
{
    /// <summary>Виды наказаний</summary>
    public class PunishmentTypeDAO : AbstractDAO<PunishmentType>
    {
        public PunishmentTypeDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
