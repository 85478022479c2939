/*
 * Inspectorate option: a string value of a given OptionType_Id, optionally tied to an
 * inspectorate.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Опция инспекции</summary>
    public class Option
    {
        public long Id { get; set; }
        public long? Inspectorate_Id { get; set; }
        public long OptionType_Id { get; set; }
        public string ValueData { get; set; }
    }
}
