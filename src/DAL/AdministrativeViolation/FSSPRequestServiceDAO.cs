/*
 * Data access for enforcement documents sent to FSSP. The view eagerly loads each document's
 * inspector and that inspector's inspectorate. IsIssueSendedFSSP decides whether a violation may
 * get a new document.
 */
using System.Data.Entity;
using System.Linq;
using IS.GTNExpert.Core.Data.Consts.NSI;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.AdministrativeViolation
{
    /// <summary>Исполнительные документы, направленные в ФССП</summary>
    public class FSSPRequestServiceDAO : AbstractDAO<FSSPRequestService>
    {
        public FSSPRequestServiceDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        protected override IQueryable<FSSPRequestService> DbSetView
        {
            get { return DbSet.Include(x => x.Inspector.Inspectorate); }
        }

        /// <summary>
        /// true, если ИД по правонарушению можно отправить: по его постановлению нет отправленного ИД, кроме отозванных
        /// </summary>
        public bool IsIssueSendedFSSP(long administrativeViolationId)
        {
            // Reads only the violation's decision id; an unknown violation id also yields null.
            long? decisionId = _unitOfWork.DbSet<AdmViolation>().Where(x => x.Id == administrativeViolationId)
                                          .Select(x => x.AdministrationViolationDecision_Id).FirstOrDefault();
            // A null decision allows sending. Otherwise any document for that decision with a
            // status other than CancelProcessing blocks it, so a decision whose only record is
            // CancelProcessing still returns true.
            return decisionId == null || !DbSet.Any(x => x.AdministrativeViolationDecision_Id == decisionId
                                                        && x.StatusType != FSSPRequestServiceConsts.CancelProcessing);
        }
    }
}
