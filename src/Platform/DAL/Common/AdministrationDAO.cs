using System;
using System.IO;

namespace IS.GTNExpert.Platform.DAL.Common
{
    /// <summary>
    /// Служебные данные программы
    /// </summary>
    public static class AdministrationDAO
    {
        /// <summary>
        /// Папка данных программы: %APPDATA%\GTNExpert (под Mono ~/.config/GTNExpert); создаётся при отсутствии
        /// </summary>
        public static string GetAppDataFolder()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GTNExpert");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
