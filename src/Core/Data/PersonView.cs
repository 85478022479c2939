/*
 * Person directory entry with its type code and name.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Лицо (справочник)</summary>
    public class PersonView
    {
        public long Id { get; set; }
        public int PersonType { get; set; }
        public string Name { get; set; }
    }
}
