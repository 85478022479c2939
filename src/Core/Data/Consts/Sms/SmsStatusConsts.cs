namespace IS.GTNExpert.Core.Data.Consts.Sms
{
    /// <summary>
    /// Статус СМС-сообщения (SmsMessage.Status)
    /// </summary>
    public static class SmsStatusConsts
    {
        /// <summary>В очереди у оператора</summary>
        public const int QUEUED = 1;
        /// <summary>Отправлено</summary>
        public const int SENT = 2;
        /// <summary>Передано оператору связи</summary>
        public const int DIRECTED = 3;
        /// <summary>Доставлено</summary>
        public const int DELIVERED = 4;
        /// <summary>Не доставлено</summary>
        public const int ERROR = 5;
    }
}
