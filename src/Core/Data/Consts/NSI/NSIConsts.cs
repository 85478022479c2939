namespace IS.GTNExpert.Core.Data.Consts.NSI
{
    /// <summary>
    /// Статус заявки ФССП (FSSPRequestService.StatusType)
    /// </summary>
    public static class FSSPRequestServiceConsts
    {
        /// <summary>ИД отправлен в ФССП</summary>
        public const int SendToFssp = 1;
        /// <summary>Отправлен отзыв ИД</summary>
        public const int CancelProcessing = 2;
        /// <summary>Отправлено изменение задолженности</summary>
        public const int PaingProcessing = 3;
    }

    /// <summary>
    /// Вид заявления в ФССП по исполнительному документу
    /// </summary>
    public static class FSSPRequestServiceCancelTypeConsts
    {
        /// <summary>Отзыв ИД (нужны текст и краткое содержание)</summary>
        public const int I_REQ_SPI_REFUSE = 1;
        /// <summary>Изменение задолженности (нужны остаток суммы и дата изменения)</summary>
        public const int I_OP_CS_NOTECALL_ENDDBT = 2;
    }

    /// <summary>
    /// Номера опций региона
    /// </summary>
    public static class RegionOptionConsts
    {
        /// <summary>Адрес сервиса СМЭВ</summary>
        public const long SMEVAddress = 68;
        /// <summary>Версия роли ГИС ГМП в СМЭВ</summary>
        public const long SMEVVersion = 221;
    }

    /// <summary>
    /// Номера опций региона
    /// </summary>
    public static class RegionOptionId
    {
        /// <summary>Адрес сервиса СМЭВ</summary>
        public const long AddressSmevService = 68;
    }
}
