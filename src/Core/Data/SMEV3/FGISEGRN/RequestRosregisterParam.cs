using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN
{
    /// <summary>
    /// Предмет запроса в ФГИС ЕГРН
    /// </summary>
    [KnownType(typeof(CadastrNumberRequestRosregisterParam))]
    [KnownType(typeof(ExtractSubjectRequestRosregisterParam))]
    [KnownType(typeof(CadastralPlanTerritoryRequestRosregisterParam))]
    [KnownType(typeof(OnlyCadastrNumberRequestRosregisterParam))]
    public abstract class RequestRosregisterParam
    {
        /// <summary>Код подвида запроса</summary>
        public string Code { get; set; }

        /// <summary>Добавляет в errors ошибки данных предмета запроса</summary>
        public abstract void Validate(List<string> errors);
    }
}
