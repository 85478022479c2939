using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.NSI
{
    /// <summary>Лица (справочник)</summary>
    public class PersonViewDAO : AbstractDAO<PersonView>
    {
        public PersonViewDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>Лицо по Id; personType = 0 — любого вида, иначе только этого вида</summary>
        public PersonView GetById(long id, int personType)
        {
            return DbSetView.FirstOrDefault(x => x.Id == id && (personType == 0 || x.PersonType == personType));
        }
    }
}
