// Формат текста запроса ФССП (его строит сервис СМЭВ: FSSPRequest и FSSPRequestCancel).
// Исполнительный документ:
//   <FSSPDocument><ExternalKey>ключ</ExternalKey>…прочие элементы документа…</FSSPDocument>
// Заявление по ИД (отзыв или изменение задолженности):
//   <FSSPCancel>
//     <ExternalKey>ключ</ExternalKey><DeloNum>номер ИП</DeloNum>
//     <TextCancel>текст</TextCancel><TextShortCancel>краткое содержание</TextShortCancel>  (I_REQ_SPI_REFUSE)
//     <SumNew>1234.56</SumNew><DatePay>2024-05-31</DatePay>                                (I_OP_CS_NOTECALL_ENDDBT; xs:decimal, xs:date)
//   </FSSPCancel>
namespace IS.GTNExpert.Core.Data.FSSPService
{
    /// <summary>
    /// Выбор формата текста запроса ФССП по коду региона. Сейчас все регионы используют один формат (см. выше).
    /// </summary>
    public static class FSSPMainBodyFormatFactory
    {
        /// <summary>Формат исполнительного документа для региона</summary>
        public static FSSPMainBodyFormat GetFSSPFormatRequestID(byte regionCode)
        {
            return new FSSPMainBodyFormat();
        }

        /// <summary>Формат заявления по исполнительному документу для региона</summary>
        public static FSSPMainBodyFormat GetFSSPFormatCancel(byte regionCode)
        {
            return new FSSPMainBodyFormat();
        }
    }
}
