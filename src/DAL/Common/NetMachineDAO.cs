using System;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.Common
{
    /// <summary>Попытки входа с рабочих мест (привязка сессии SMEVService к базе)</summary>
    public class NetMachineDAO : AbstractDAO<NetMachine>
    {
        public NetMachineDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>Id последней попытки входа инспектора с этой машины, или null</summary>
        public long? GetId(string machineName, string netNumber, long inspectorId)
        {
            return DbSet.Where(x => x.MachineName == machineName && x.NetNumber == netNumber && x.Inspector_Id == inspectorId)
                        .OrderByDescending(x => x.Id).Select(x => (long?)x.Id).FirstOrDefault();
        }

        /// <summary>Идентификатор сессии, сохранённый с попыткой входа id</summary>
        public Guid? GetSessionId(long? id)
        {
            return id.HasValue ? DbSet.Where(x => x.Id == id.Value).Select(x => x.SessionId).FirstOrDefault() : null;
        }
    }
}
