/*
 * Subject of an ЕГРН extract on the rights of one holder, with Code set to "ExtractSubject" by the
 * constructor.
 */
using System.Collections.Generic;
using IS.GTNExpert.Core.Data.SMEV3.FGISEGRN.OwnerType;

namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN
{
    /// <summary>
    /// Выписка о правах правообладателя на объекты недвижимости
    /// </summary>
    public class ExtractSubjectRequestRosregisterParam : RequestRosregisterParam
    {
        public ExtractSubjectRequestRosregisterParam()
        {
            Code = "ExtractSubject";
        }

        /// <summary>Правообладатель</summary>
        public OwnerRosregisterParam Owner { get; set; }

        public override void Validate(List<string> errors)
        {
            // A missing holder is reported here; otherwise checking is handed to the holder's own
            // Validate, such as PersonOwner's or OrganizationOwner's, which appends to the same
            // list.
            if (Owner == null)
                errors.Add("Не указан правообладатель.");
            else
                Owner.Validate(errors);
        }
    }
}
