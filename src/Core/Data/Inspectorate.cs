/*
 * Inspectorate with its numeric code, short and long print names, INN, KPP, OGRN, phone, email and
 * TerritoryFSSPCode, the territorial FSSP code used when looking up FSSP recipients.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Инспекция</summary>
    public class Inspectorate
    {
        public long Id { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
        public string LongPrintName { get; set; }
        public string INN { get; set; }
        public string KPP { get; set; }
        public string OGRN { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string TerritoryFSSPCode { get; set; }
    }
}
