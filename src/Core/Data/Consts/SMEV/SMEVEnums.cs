namespace IS.GTNExpert.Core.Data.Consts.SMEV
{
    /// <summary>
    /// Канал отправки сообщения ГЭПС (GEPSMessage.GEPSAdapterType_Id)
    /// </summary>
    public enum GEPSAdapterTypeEnum
    {
        /// <summary>Личный кабинет ЕПГУ</summary>
        GEPS = 1,
        /// <summary>СМС</summary>
        Sms = 2
    }

    /// <summary>
    /// Результат проверки лимита сообщений
    /// </summary>
    public enum GEPSLimitCheckResultEnum
    {
        NoLimit,
        /// <summary>Достигнут лимит сообщений в день</summary>
        GlobalLimit,
        /// <summary>Достигнут лимит сообщений в день по лицу</summary>
        PersonLimit
    }

    /// <summary>
    /// Вид запроса СМЭВ
    /// </summary>
    public enum SMEVQuestionTypeEnum
    {
        ЕГРЮЛ_ЕГРИП,
        ЕГРЮЛ_ЕГРИП_Full,
        /// <summary>МВД</summary>
        General_Prosecutor,
        /// <summary>Росаккредитация, сертификат</summary>
        Certification,
        /// <summary>Росаккредитация, декларация</summary>
        Declaration,
        /// <summary>Рособрнадзор</summary>
        Roszmk,
        Gismgp,
        Rosreestr,
        /// <summary>Подразделения, постановка на учёт (СМЭВ3)</summary>
        InspectionDepartmentSMEV3,
        /// <summary>Подразделения, снятие с учёта (СМЭВ3)</summary>
        UCIPDepartmentSMEV3
    }

    /// <summary>
    /// Вид запроса ФНС о подразделении
    /// </summary>
    public enum FnsDivisionRequestTypeEnum
    {
        /// <summary>Постановка на учёт</summary>
        Постановка = 1,
        /// <summary>Снятие с учёта</summary>
        Снятие = 2
    }
}
