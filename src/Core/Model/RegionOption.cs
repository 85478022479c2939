namespace IS.GTNExpert.Core.Model
{
    /// <summary>
    /// Номера опций региона
    /// </summary>
    public enum RegionOption : long
    {
        /// <summary>Адрес сервиса СМЭВ</summary>
        AddressSmevService = 68,
        /// <summary>"1" — сервис ШАФЛ</summary>
        TypeSmevService = 70,
        /// <summary>"1" — подпись сообщений на клиенте</summary>
        LocalMessageSigning = 119,
        /// <summary>Версия роли ГИС ГМП в СМЭВ</summary>
        VersionGisGmp = 221
    }
}
