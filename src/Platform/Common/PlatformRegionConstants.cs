namespace IS.GTNExpert.Platform.Common
{
    /// <summary>
    /// Номера опций региона
    /// </summary>
    public static class PlatformRegionConstants
    {
        /// <summary>Адрес сервиса СМЭВ</summary>
        public const long addressSmevService = 68;
        /// <summary>"1" — сообщения подписываются на клиенте сертификатом с отпечатком Thumbprint</summary>
        public const long isSignSMEVToNSDI = 119;
        /// <summary>Версия роли ГИС ГМП в СМЭВ</summary>
        public const long ServerVersion = 221;
        /// <summary>"1" — запросы региона в СМЭВ запрещены</summary>
        public const long blockSMEV = 222;
        /// <summary>Глубина запроса платежей и квитанций, дней (0 или пусто — 365)</summary>
        public const long periodInSMEV = 223;
    }
}
