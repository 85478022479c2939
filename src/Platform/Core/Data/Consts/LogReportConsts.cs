/*
 * Holds the display names of the GEPS message register and the SMS register as string constants.
 */
namespace IS.GTNExpert.Platform.Core.Data.Consts
{
    /// <summary>
    /// Наименования реестров
    /// </summary>
    public static class LogReportConsts
    {
        public const string RegisterGEPS = "Реестр сообщений ГЭПС";
        public const string RegisterSms = "Реестр СМС-сообщений";
    }
}
