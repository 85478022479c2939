/*
 * Subject of an ЕГРН extract about a property by cadastral number; the constructor sets Code to
 * "CadastrNumber", and Validate adds one error when the number is null, empty or whitespace.
 */
using System.Collections.Generic;
using IS.GTNExpert.Core.Data.SMEV3.FGISEGRN.Interface;

namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN
{
    /// <summary>
    /// Выписка об объекте недвижимости по кадастровому номеру
    /// </summary>
    public class CadastrNumberRequestRosregisterParam : RequestRosregisterParam, ICadastrNumberParam
    {
        public CadastrNumberRequestRosregisterParam()
        {
            Code = "CadastrNumber";
        }

        public string CadastrNumber { get; set; }
        /// <summary>Вид объекта (не обязателен)</summary>
        public FGISEGRNTypeObjectRequest TypeObjectRequest { get; set; }

        /// <summary>
        /// Only the number is checked; TypeObjectRequest may be left null.
        /// </summary>
        public override void Validate(List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(CadastrNumber))
                errors.Add("Не указан кадастровый номер.");
        }
    }
}
