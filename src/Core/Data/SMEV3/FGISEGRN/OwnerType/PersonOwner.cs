/*
 * Individual as rights holder in an ЕГРН request; Validate adds a single error when the surname or
 * first name is blank.
 */
using System;
using System.Collections.Generic;

namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN.OwnerType
{
    /// <summary>
    /// Правообладатель — физическое лицо
    /// </summary>
    public class PersonOwner : OwnerRosregisterParam
    {
        public string Surname { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        public DateTime? BirthDate { get; set; }

        public override void Validate(List<string> errors)
        {
            // Middle name and birth date are not checked, so a holder with only a surname and
            // first name passes.
            if (string.IsNullOrWhiteSpace(Surname) || string.IsNullOrWhiteSpace(Firstname))
                errors.Add("Не указаны фамилия и имя правообладателя.");
        }
    }
}
