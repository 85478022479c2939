using System.Text.RegularExpressions;

namespace IS.Core.Data
{
    /// <summary>
    /// Работа с ГИС ГМП
    /// </summary>
    public static class GISGMPHelper
    {
        /// <summary>
        /// По версии СМЭВ, в которой работает роль ГИС ГМП (опция региона 221: "2", "3", "3.1" …; значим номер до точки),
        /// возвращает: для СМЭВ 3 и выше — smev3, для меньшего номера — smev2, для пустой или нечисловой — notSet.
        /// По умолчанию true ровно для СМЭВ 3: запросы ГИС ГМП строит и подписывает сервис СМЭВ.
        /// </summary>
        public static bool CheckVersionGisGmpFromVersionSmev(this string versionSmev, bool smev2 = false, bool smev3 = true, bool notSet = false)
        {
            var major = Regex.Match(versionSmev ?? string.Empty, @"\d+");
            if (!major.Success)
            {
                return notSet;
            }
            return int.Parse(major.Value) >= 3 ? smev3 : smev2;
        }
    }
}
