/*
 * ГЭПС message template, identified by Id and a Mnemonic.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Шаблон сообщения ГЭПС</summary>
    public class GEPSTemplate
    {
        public long Id { get; set; }
        public string Mnemonic { get; set; }
    }
}
