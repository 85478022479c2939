using System.Runtime.Serialization;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>
    /// Файл (копия документа), прикладываемый к заявлению ЕПГУ.
    /// </summary>
    [DataContract]
    public class EPGUPhotocopy
    {
        [DataMember] public string FileName { get; set; }
        [DataMember] public byte[] Content { get; set; }
    }
}
