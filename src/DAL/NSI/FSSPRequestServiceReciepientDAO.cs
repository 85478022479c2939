/*
 * Looks up FSSP recipient records by their Code through the base DAO's read set.
 */
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.NSI
{
    /// <summary>Получатели (подразделения) ФССП</summary>
    public class FSSPRequestServiceReciepientDAO : AbstractDAO<FSSPRequestServiceReciepient>
    {
        public FSSPRequestServiceReciepientDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>Получатель по коду или null</summary>
        public FSSPRequestServiceReciepient GetByCode(string code)
        {
            // Takes the first match with no ordering, so duplicate codes give an unspecified
            // record; returns null when none matches.
            return DbSetView.FirstOrDefault(x => x.Code == code);
        }
    }
}
