using System.Runtime.Serialization;

namespace IS.GTNExpert.Platform.Core.Data.Param
{
    /// <summary>
    /// Параметры проверки для сервиса СМЭВ: УИН начисления.
    /// </summary>
    [DataContract]
    public class ParamSmevAgent
    {
        [DataMember] public string BillId { get; set; }
    }
}
