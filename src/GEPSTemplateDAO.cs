/*
 * Looks up GEPS templates by mnemonic; GetByMnemonic returns the first exact match, or null when
 * none exists.
 */
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.DAL.Common;
using System.Linq;

namespace IS.GTNExpert.DAL.SMEV
{
    public class GEPSTemplateDAO : AbstractDAO<GEPSTemplate>
    {
        public GEPSTemplateDAO(UnitOfWork uow) : base(uow) { }

        public GEPSTemplate GetByMnemonic(string mnemonic)
        {
            return DbSetView.Where(x => x.Mnemonic == mnemonic).FirstOrDefault();
        }
    }
}
