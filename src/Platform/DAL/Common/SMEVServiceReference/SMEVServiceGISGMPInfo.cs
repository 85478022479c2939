using System;
using System.Runtime.Serialization;

namespace IS.GTNExpert.Platform.DAL.Common.SMEVServiceReference
{
    /// <summary>
    /// Сведения о сервисе СМЭВ: сессия рабочего места, версии сервиса и ФССП, дата сертификата (dd.MM.yyyy).
    /// </summary>
    [DataContract]
    public class SMEVServiceGISGMPInfo
    {
        [DataMember] public Guid? NetMachineSessionId { get; set; }
        [DataMember] public string ServiceVersion { get; set; }
        [DataMember] public string CertDate { get; set; }
        [DataMember] public string FSSPServiceVersion { get; set; }
    }
}
