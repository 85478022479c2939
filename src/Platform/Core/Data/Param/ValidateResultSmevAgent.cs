using System.Runtime.Serialization;

namespace IS.GTNExpert.Platform.Core.Data.Param
{
    /// <summary>
    /// Результат проверки сервисом СМЭВ: признак успеха и текст причины.
    /// </summary>
    [DataContract]
    public class ValidateResultSmevAgent
    {
        [DataMember] public bool IsValid { get; set; }
        [DataMember] public string Message { get; set; }
    }
}
