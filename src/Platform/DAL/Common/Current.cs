using System.Windows.Forms;
using IS.GTNExpert.Core.Data;

namespace IS.GTNExpert.Platform.DAL.Common
{
    /// <summary>
    /// Данные текущего сеанса работы программы
    /// </summary>
    public static class Current
    {
        /// <summary>Адрес сервиса СМЭВ, заданный для сеанса (пусто — из опции региона 68)</summary>
        public static string AddressSmevService { get; set; }
        /// <summary>Дата сертификата сервиса СМЭВ</summary>
        public static System.DateTime? CertDate { get; set; }
        /// <summary>Версия сервиса СМЭВ</summary>
        public static decimal? VersionSMEVService { get; set; }
        /// <summary>Версия сервиса ФССП</summary>
        public static string VersionFSSPService { get; set; }
        /// <summary>Минимальная допустимая версия сервиса СМЭВ</summary>
        public static decimal ValidVersionSMEVService { get; set; }

        /// <summary>Версия сервиса СМЭВ известна и не ниже допустимой</summary>
        public static bool IsValidVersionSMEVService
        {
            get { return VersionSMEVService.HasValue && VersionSMEVService.Value >= ValidVersionSMEVService; }
        }

        public static string MachineName { get; set; }
        public static string NetNumber { get; set; }
        public static long Inspector_Id { get; set; }
        public static Inspectorate Inspectorate { get; set; }
        public static long Inspectorate_Id { get; set; }
        /// <summary>Код региона</summary>
        public static byte RegionCode { get; set; }
        /// <summary>Сеанс службы поддержки</summary>
        public static bool IsSupport { get; set; }
        /// <summary>Браузер, в котором загружается страница подписи SMEV\GisGmpJSNew.html</summary>
        public static WebBrowser WebBrowser { get; set; }
    }
}
