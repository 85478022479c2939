/*
 * File attached to an ЕПГУ statement status, holding its name, content bytes and annotation bytes.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Файл статуса заявления ЕПГУ</summary>
    public class EPGUStatementStatusFile
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public byte[] Data { get; set; }
        public byte[] Annotation { get; set; }
    }
}
