/*
 * Organization as rights holder in an ЕГРН request; Validate checks for a name and at least one
 * identifier.
 */
using System.Collections.Generic;

namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN.OwnerType
{
    /// <summary>
    /// Правообладатель — организация
    /// </summary>
    public class OrganizationOwner : OwnerRosregisterParam
    {
        public string Name { get; set; }
        public string Ogrn { get; set; }
        public string Inn { get; set; }

        public override void Validate(List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(Name))
                errors.Add("Не указано наименование правообладателя.");
            // Either INN or OGRN is enough; with both blank one error is added, so a holder with
            // no name and neither identifier gets two errors.
            if (string.IsNullOrWhiteSpace(Inn) && string.IsNullOrWhiteSpace(Ogrn))
                errors.Add("Не указан ИНН или ОГРН правообладателя.");
        }
    }
}
