/*
 * Vehicle-by-owner query, holding the vehicles found in its answer as a collection.
 */
using System.Collections.Generic;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Запрос ТС по владельцу</summary>
    public class QueryCarByOwner
    {
        public long Id { get; set; }
        public ICollection<QueryCarByOwnerCar> QueryCarByOwnerCar { get; set; }
    }
}
