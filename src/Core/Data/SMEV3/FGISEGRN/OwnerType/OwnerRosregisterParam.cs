using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN.OwnerType
{
    /// <summary>
    /// Правообладатель в запросе к ФГИС ЕГРН
    /// </summary>
    [KnownType(typeof(PersonOwner))]
    [KnownType(typeof(OrganizationOwner))]
    public abstract class OwnerRosregisterParam
    {
        /// <summary>Добавляет в errors ошибки данных правообладателя</summary>
        public abstract void Validate(List<string> errors);
    }
}
