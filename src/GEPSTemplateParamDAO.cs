/*
 * Loads all parameter rows of one GEPS template as a list, which is empty rather than null when
 * the template has none. The DAO is also exposed through IGEPSTemplateParamDAO.
 */
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV.GEPS.Interface;
using IS.GTNExpert.Platform.DAL.Common;
using System.Collections.Generic;
using System.Linq;

namespace IS.GTNExpert.DAL.SMEV
{
    public class GEPSTemplateParamDAO : AbstractDAO<GEPSTemplateParam>, IGEPSTemplateParamDAO, IAbstractGetAllDAO
    {
        public GEPSTemplateParamDAO(UnitOfWork uow) : base(uow) { }

        public List<GEPSTemplateParam> GetParams(long template_Id)
        {
            return DbSetView.Where(x => x.GEPSTemplate_Id == template_Id).ToList();
        }
    }
}
