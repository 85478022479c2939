/*
 * OKATO/OKTMO code belonging to an inspectorate through Inspectorate_Id.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Код ОКАТО/ОКТМО инспекции</summary>
    public class OKATO
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public long? Inspectorate_Id { get; set; }
    }
}
