/*
 * Declares a data access contract that adds fetching GEPS template parameters by template id.
 */
using System.Collections.Generic;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.SMEV.GEPS.Interface
{
    public interface IGEPSTemplateParamDAO : IAbstractGetAllDAO
    {
        List<GEPSTemplateParam> GetParams(long template_Id);
    }
}
