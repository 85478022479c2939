/*
 * Executive document sent to FSSP, identified by its FSSP code, document number, ExternalKey and
 * MessageId, with optional links to a decision and an inspector.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Исполнительный документ, направленный в ФССП</summary>
    public class FSSPRequestService
    {
        public long Id { get; set; }
        public string CodeFssp { get; set; }
        public string DocumentNumber { get; set; }
        public string ExternalKey { get; set; }
        public string MessageId { get; set; }
        public DateTime? SendDate { get; set; }
        /// <summary>
        /// Status codes for this field are defined in FSSPRequestServiceConsts.
        /// </summary>
        public int StatusType { get; set; }
        public long? AdministrativeViolationDecision_Id { get; set; }
        public long? Inspector_Id { get; set; }
        public virtual Inspector Inspector { get; set; }
    }
}
