/*
 * Claim to FSSP about an executive document, either recalling it or changing the debt, linked to
 * the original FSSPRequestService and to the inspector.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Заявление в ФССП об отзыве ИД или изменении задолженности</summary>
    public class FSSPRequestServiceCancel
    {
        public long Id { get; set; }
        public string DeloNum { get; set; }
        public string ExternalKey { get; set; }
        public string MessageId { get; set; }
        /// <summary>
        /// FSSPMainBodyFormat fills TextCancel and TextShortCancel for I_REQ_SPI_REFUSE claims, and
        /// SumNew and DatePay for I_OP_CS_NOTECALL_ENDDBT claims.
        /// </summary>
        public string TextCancel { get; set; }
        public string TextShortCancel { get; set; }
        public decimal? SumNew { get; set; }
        public DateTime? DatePay { get; set; }
        public long? FSSPRequestService_Id { get; set; }
        public FSSPRequestService FSSPRequestService { get; set; }
        public long? Inspector_Id { get; set; }
        public Inspector Inspector { get; set; }
    }
}
