/*
 * Applicant of an ЕГРН request; RosregisterQueryParam.IsValidate requires Name, Inn, OGRN and
 * RegistrationDate here, while KPP, phone and email are not checked.
 */
using System;

namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN
{
    /// <summary>
    /// Заявитель запроса в ФГИС ЕГРН
    /// </summary>
    public class DeclarantRosregisterParam
    {
        public string Inn { get; set; }
        public string KPP { get; set; }
        public string Name { get; set; }
        public string OGRN { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        /// <summary>Дата регистрации заявителя</summary>
        public DateTime? RegistrationDate { get; set; }
    }
}
