/*
 * Entry of the ГИС ГМП service catalog: a service code and a name.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Услуга каталога ГИС ГМП</summary>
    public class GISGMPServiceCatalog
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
