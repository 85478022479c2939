using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.Common
{
    /// <summary>Опции инспекции</summary>
    public class OptionDAO : AbstractDAO<Option>
    {
        public OptionDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>Опция optionId инспекции; если не задана — новая (не сохранённая) с пустым значением</summary>
        public Option Get(long inspectorateId, long optionId)
        {
            return DbSet.FirstOrDefault(x => x.Inspectorate_Id == inspectorateId && x.OptionType_Id == optionId)
                   ?? new Option { Inspectorate_Id = inspectorateId, OptionType_Id = optionId };
        }
    }
}
