namespace IS.GTNExpert.Platform.Common.Delegates
{
    /// <summary>
    /// Установка и отправка статуса заявления ЕПГУ после отправки начисления
    /// </summary>
    public delegate void CreateEpguStatus8WithSend(string pguId);
}
