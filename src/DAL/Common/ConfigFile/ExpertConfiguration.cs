using System.Configuration;

namespace IS.GTNExpert.DAL.Common.ConfigFile
{
    /// <summary>
    /// Настройки программы из файла конфигурации (appSettings)
    /// </summary>
    public static class ExpertConfiguration
    {
        /// <summary>Настройки, прочитанные при первом обращении</summary>
        public static ExpertSetting Setting { get; } = new ExpertSetting
        {
            OldAddress = bool.TryParse(ConfigurationManager.AppSettings["OldAddress"], out var oldAddress) && oldAddress
        };

        /// <summary>Набор настроек</summary>
        public class ExpertSetting
        {
            /// <summary>Старый адрес сервиса СМЭВ: конечная точка BasicHttpBinding_ISMEVService вместо WSHttpBinding_ISMEVService</summary>
            public bool OldAddress { get; set; }
        }
    }
}
