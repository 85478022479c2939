/*
 * Subject of an ЕГРН request given only by a cadastral number; the constructor sets Code to
 * "OnlyCadastrNumber", and Validate adds one error when the number is null, empty or whitespace.
 */
using System.Collections.Generic;
using IS.GTNExpert.Core.Data.SMEV3.FGISEGRN.Interface;

namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN
{
    /// <summary>
    /// Запрос только по кадастровому номеру
    /// </summary>
    public class OnlyCadastrNumberRequestRosregisterParam : RequestRosregisterParam, ICadastrNumberParam
    {
        public OnlyCadastrNumberRequestRosregisterParam()
        {
            Code = "OnlyCadastrNumber";
        }

        public string CadastrNumber { get; set; }

        public override void Validate(List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(CadastrNumber))
                errors.Add("Не указан кадастровый номер.");
        }
    }
}
