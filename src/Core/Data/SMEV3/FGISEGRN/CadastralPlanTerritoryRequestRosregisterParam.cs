/*
 * Subject of a cadastral plan request for a territory, given by the block's cadastral number; the
 * constructor sets Code to "CadastralPlanTerritory", and Validate adds one error when that number
 * is null, empty or whitespace.
 */
using System.Collections.Generic;
using IS.GTNExpert.Core.Data.SMEV3.FGISEGRN.Interface;

namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN
{
    /// <summary>
    /// Кадастровый план территории (кадастровый номер квартала)
    /// </summary>
    public class CadastralPlanTerritoryRequestRosregisterParam : RequestRosregisterParam, ICadastrNumberParam
    {
        public CadastralPlanTerritoryRequestRosregisterParam()
        {
            Code = "CadastralPlanTerritory";
        }

        public string CadastrNumber { get; set; }

        public override void Validate(List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(CadastrNumber))
                errors.Add("Не указан кадастровый номер квартала.");
        }
    }
}
