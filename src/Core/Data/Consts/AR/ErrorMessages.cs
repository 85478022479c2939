/*
 * User-facing Russian error texts for FSSP requests: a claim already sent for an executive
 * document, and an FSSP recipient not found.
 */
namespace IS.GTNExpert.Core.Data.Consts.AR
{
    /// <summary>
    /// Тексты ошибок административной практики
    /// </summary>
    public static class ErrorMessages
    {
        public const string IsIssueCancel = "По данному исполнительному документу уже отправлено заявление в ФССП.";
        public const string FSSPReciept = "Не найден получатель ФССП: проверьте код ФССП заявки и код территориального органа ФССП инспекции.";
    }
}
