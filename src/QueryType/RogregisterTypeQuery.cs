/*
 * Plain property bag for the inputs of one query: requester ids (person, inspector, Pgu_Id),
 * reason, region and cadastral object, action and subtype codes, and the subject's organisation
 * fields (Name, Ogrn, Inn) and personal fields (names, birth date).
 */
using System;

namespace IS.GTNExpert.DAL.SMEV.QueryType
{
    public class RogregisterTypeQuery
    {
        public long? Person_Id { get; set; }
        public string Pgu_Id { get; set; }
        public long? Inspector_Id { get; set; }
        public string ReasonQuery { get; set; }
        /// <summary>
        /// Unlike the other numeric ids, RegionCode is not nullable, so an unset value reads as 0.
        /// </summary>
        public int RegionCode { get; set; }
        public string CadastrNumber { get; set; }
        public int? TypeObject_Id { get; set; }
        public string ActionType { get; set; }
        public string SubtypeQueryCode { get; set; }
        public byte? TypePerson { get; set; }
        public string Name { get; set; }
        public string Ogrn { get; set; }
        public string Inn { get; set; }
        public string Surname { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        public DateTime? BirthDate { get; set; }
    }
}
