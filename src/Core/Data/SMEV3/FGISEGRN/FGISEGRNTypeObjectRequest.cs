/*
 * Kind of property object that an ЕГРН request can name, given as an Id and a name. The static
 * Types list holds seven kinds, Ids 1 to 7, from land plot to single real-estate complex. It is
 * built once, when the type is first used, and every read returns that same instance.
 */
using System.Collections.Generic;

namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN
{
    /// <summary>
    /// Вид объекта недвижимости в запросе к ФГИС ЕГРН
    /// </summary>
    public class FGISEGRNTypeObjectRequest
    {
        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>Все виды объектов</summary>
        public static IEnumerable<FGISEGRNTypeObjectRequest> Types { get; } = new List<FGISEGRNTypeObjectRequest>
        {
            new FGISEGRNTypeObjectRequest { Id = 1, Name = "Земельный участок" },
            new FGISEGRNTypeObjectRequest { Id = 2, Name = "Здание" },
            new FGISEGRNTypeObjectRequest { Id = 3, Name = "Сооружение" },
            new FGISEGRNTypeObjectRequest { Id = 4, Name = "Помещение" },
            new FGISEGRNTypeObjectRequest { Id = 5, Name = "Машино-место" },
            new FGISEGRNTypeObjectRequest { Id = 6, Name = "Объект незавершенного строительства" },
            new FGISEGRNTypeObjectRequest { Id = 7, Name = "Единый недвижимый комплекс" }
        };
    }
}
