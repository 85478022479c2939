using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.AdministrativeViolation
{
    /// <summary>Заявления в ФССП об отзыве ИД и изменении задолженности</summary>
    public class FSSPRequestServiceCancelDAO : AbstractDAO<FSSPRequestServiceCancel>
    {
        public FSSPRequestServiceCancelDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>true, если по ИД уже подано заявление об отзыве (изменении задолженности)</summary>
        public bool IsIssueCancel(long fsspRequestServiceId)
        {
            return DbSet.Any(x => x.FSSPRequestService_Id == fsspRequestServiceId);
        }
    }
}
