// TEMPORARY: operations of issue 8 not yet written; each is moved into SMEVServiceStub.Sends.cs and deleted here.
using System;
using System.Collections.Generic;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts.SMEV;
using IS.GTNExpert.Core.Data.SMEV3.FGISEGRN;
using IS.GTNExpert.Core.Data.View;
using IS.GTNExpert.Core.Model;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;
using IS.GTNExpert.Platform.Core.Data.Param;

namespace IS.GTNExpert.Stubs
{
    public partial class SMEVServiceStub
    {
        public int GEPSSendCheckupMessage(List<CarView> list) { throw new NotSupportedException("pending"); }
        public int GEPSSendCheckupMessageNotification1(List<CarView> list) { throw new NotSupportedException("pending"); }
        public int GEPSSendCheckupMessageNotification2(List<CarView> list) { throw new NotSupportedException("pending"); }
        public int GEPSSendCheckupExpiredMessage(List<CarView> list) { throw new NotSupportedException("pending"); }
        public int GEPSSendCertificateMessageNotification1(List<RegisterCertificateView> list) { throw new NotSupportedException("pending"); }
        public int GEPSSendCertificateMessageNotification2(List<RegisterCertificateView> list) { throw new NotSupportedException("pending"); }
        public int GEPSSendCertificateBeforeExpireMessage(List<RegisterCertificateView> list) { throw new NotSupportedException("pending"); }
        public int GEPSSendCertificateExpiredMessage(List<RegisterCertificateView> list) { throw new NotSupportedException("pending"); }
        public int GEPSSendPenaltyNotPaidMessage(List<AdministrativeViolationViewForGeps> list) { throw new NotSupportedException("pending"); }
        public int GEPSSendPenaltyPaidMessage(List<AdministrativeViolationViewForGeps> list) { throw new NotSupportedException("pending"); }
        public void PublishGasu(long epguServiceGroupId) { throw new NotSupportedException("pending"); }
        public void SendAnnotation(List<EPGUPhotocopy> files, string pguId) { throw new NotSupportedException("pending"); }
        public void SendFns(string fileName, byte[] data, byte[] dataError, long inspId, bool isYear) { throw new NotSupportedException("pending"); }
        public long? SendMessageEPGUSmev3(MessageDTO message) { throw new NotSupportedException("pending"); }
        public int SendOdopmData() { throw new NotSupportedException("pending"); }
        public string SendRevisionToERP(long revisionId, long inspId, bool isCorrection) { throw new NotSupportedException("pending"); }
        public bool SendSMSStatusMessage(EPGUStatementStatusForSMSDTO dto) { throw new NotSupportedException("pending"); }
        public string SendSms(string phone, string text) { throw new NotSupportedException("pending"); }
        public int SendStatements(DateTime fromDate) { throw new NotSupportedException("pending"); }
        public string SetStatusEPGUSmev3(string pguId, string inspectorName, string comment, DateTime statusDate, long statusCode, int inspectorateCode) { throw new NotSupportedException("pending"); }
        public void SetStatusMQ(string pguId, DateTime statusDate, int statusCode, string statusName, int? reasonCode, string note, long? inspId) { throw new NotSupportedException("pending"); }
        public void SetStatusAttractionMQ(string pguId, DateTime statusDate, int statusCode, string statusName, int? reasonCode, string note, long? inspId) { throw new NotSupportedException("pending"); }
        public byte[] SignEsiaMessage(byte[] message) { throw new NotSupportedException("pending"); }
        public int Smev29Request(string url) { throw new NotSupportedException("pending"); }
        public void Smev29SendStatus(string url, string pguId, long statusCode, string note, string inspectorName, string inspectorPost, bool isFinal, int inspectorateCode) { throw new NotSupportedException("pending"); }
        public int SmsRequestStatus() { throw new NotSupportedException("pending"); }
        public void StatusRefreshChargeExternal(string pguId) { throw new NotSupportedException("pending"); }
        public Inspector SudirAuthorizeInspector(string code, string redirectUri) { throw new NotSupportedException("pending"); }
        public string SudirGetAuthorizationUrl(string redirectUri) { throw new NotSupportedException("pending"); }
    }
}
