// Stand-in for the SMEV service's sends (portal statuses and statements, SMEV 2.9, ERP, FNS files, GASU, ODOPM, SMS, GEPS),
// for SUDIR sign-in and for ESIA signing. Rules:
// - every send is recorded as an SMEVQuestion (Type = the operation's name, QueryXML = its arguments as XML) and answers
//   from that record: its id, the count of what it recorded, or a status text naming it; a portal message without PguId
//   is not sent (null); SendStatements sends one statement per portal id given a status (SetStatusMQ/SetStatusAttractionMQ)
//   since fromDate; SendOdopmData sends one data set per inspectorate;
// - SMS: SendSms records the phone and text (and the PguId of a status SMS), stores an SmsMessage (new Identifier, QUEUED)
//   and answers its Identifier, a blank phone is refused;
//   SmsRequestStatus moves each waiting message one step on (QUEUED -> SENT -> DIRECTED -> DELIVERED) and answers the count;
// - GEPS: one GEPSMessage per item, with the template whose Mnemonic is the operation's name (none: refused); an item already
//   sent with that template (same ObjectKey) is not sent again; answers how many were sent;
// - SUDIR: the authorisation URL is the setting SudirAuthorizationUrl with the redirect URI; a code is an inspector's Id;
//   ESIA: the signature is the SHA-256 hash of the message.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Xml.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts.SMEV;
using IS.GTNExpert.Core.Data.Consts.Sms;
using IS.GTNExpert.Core.Data.View;
using IS.GTNExpert.Core.Model;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;

namespace Stubs
{
    public partial class SMEVServiceStub
    {
        /// <summary>Окно запроса статусов СМС: дней и сообщений за раз.</summary>
        public static int SmsStatusDays = 7, SmsStatusMax = 100;

        /// <summary>Аргументы запроса как XML: пары имя, значение.</summary>
        private static string SendsXml(string root, params object[] pairs)
        {
            var x = new XElement(root);
            for (int i = 0; i < pairs.Length; i += 2)
                x.Add(new XElement((string)pairs[i], pairs[i + 1] is byte[] b ? Convert.ToBase64String(b) : pairs[i + 1]));
            return x.ToString();
        }

        public long? SendMessageEPGUSmev3(MessageDTO message)
        {
            if (string.IsNullOrWhiteSpace(message?.PguId)) return null;
            return Record(nameof(SendMessageEPGUSmev3), SendsXml("message", "pguId", message.PguId, "statusCode", message.StatusCode, "text", message.Text), message.Text, null, null, message.PguId);
        }

        public string SetStatusEPGUSmev3(string pguId, string inspectorName, string comment, DateTime statusDate, long statusCode, int inspectorateCode)
        {
            long id = Record(nameof(SetStatusEPGUSmev3), SendsXml("status", "pguId", pguId, "inspectorName", inspectorName, "comment", comment, "statusDate", statusDate, "statusCode", statusCode, "inspectorateCode", inspectorateCode), comment, null, null, pguId);
            return "Статус " + statusCode + " заявления " + pguId + " отправлен, запрос " + id;
        }

        public void StatusRefreshChargeExternal(string pguId) => Record(nameof(StatusRefreshChargeExternal), SendsXml("paid", "pguId", pguId), "Оплачено", null, null, pguId);

        public void SetStatusMQ(string pguId, DateTime statusDate, int statusCode, string statusName, int? reasonCode, string note, long? inspId)
            => Record(nameof(SetStatusMQ), SendsXml("status", "pguId", pguId, "statusDate", statusDate, "statusCode", statusCode, "statusName", statusName, "reasonCode", reasonCode, "note", note), statusName, inspId, null, pguId);

        public void SetStatusAttractionMQ(string pguId, DateTime statusDate, int statusCode, string statusName, int? reasonCode, string note, long? inspId)
            => Record(nameof(SetStatusAttractionMQ), SendsXml("status", "pguId", pguId, "statusDate", statusDate, "statusCode", statusCode, "statusName", statusName, "reasonCode", reasonCode, "note", note), statusName, inspId, null, pguId);

        public int SendStatements(DateTime fromDate)
        {
            List<string> pguIds;
            using (var uow = new UnitOfWork(false))
            {
                pguIds = uow.DbSet<SMEVQuestion>().Where(q => (q.Type == nameof(SetStatusMQ) || q.Type == nameof(SetStatusAttractionMQ))
                                                             && q.QueryDate >= fromDate && q.PguId != null)
                            .Select(q => q.PguId).Distinct().ToList();
            }
            foreach (var pguId in pguIds)
                Record(nameof(SendStatements), SendsXml("statement", "pguId", pguId, "fromDate", fromDate), "Заявление " + pguId, null, null, pguId);
            return pguIds.Count;
        }

        public bool SendSMSStatusMessage(EPGUStatementStatusForSMSDTO dto)
        {
            if (string.IsNullOrWhiteSpace(dto?.Phone)) return false;
            SmsSend(dto.Phone, dto.Text, dto.PguId);
            return true;
        }

        public void SendAnnotation(List<EPGUPhotocopy> files, string pguId)
        {
            foreach (var f in files ?? new List<EPGUPhotocopy>())
                Record(nameof(SendAnnotation), SendsXml("annotation", "pguId", pguId, "fileName", f.FileName, "content", f.Content), f.FileName, null, null, pguId);
        }

        public int Smev29Request(string url) => (int)Record(nameof(Smev29Request), SendsXml("request", "url", url), url, null);

        public void Smev29SendStatus(string url, string pguId, long statusCode, string note, string inspectorName, string inspectorPost, bool isFinal, int inspectorateCode)
            => Record(nameof(Smev29SendStatus), SendsXml("status", "url", url, "pguId", pguId, "statusCode", statusCode, "note", note, "inspectorName", inspectorName, "inspectorPost", inspectorPost, "isFinal", isFinal, "inspectorateCode", inspectorateCode), note, null, null, pguId);

        public string SendRevisionToERP(long revisionId, long inspId, bool isCorrection)
        {
            long id = Record(nameof(SendRevisionToERP), SendsXml("revision", "revisionId", revisionId, "isCorrection", isCorrection), "Проверка " + revisionId, inspId);
            return (isCorrection ? "Корректировка проверки " : "Проверка ") + revisionId + " отправлена в ЕРП, запрос " + id;
        }

        public void SendFns(string fileName, byte[] data, byte[] dataError, long inspId, bool isYear)
            => Record(nameof(SendFns), SendsXml("fns", "fileName", fileName, "data", data, "dataError", dataError, "isYear", isYear), fileName, inspId);

        public void PublishGasu(long epguServiceGroupId) => Record(nameof(PublishGasu), SendsXml("gasu", "epguServiceGroupId", epguServiceGroupId), "Группа услуг " + epguServiceGroupId, null);

        public int SendOdopmData()
        {
            List<Inspectorate> inspectorates;
            using (var uow = new UnitOfWork(false))
                inspectorates = uow.DbSet<Inspectorate>().ToList();
            foreach (var i in inspectorates)
                Record(nameof(SendOdopmData), SendsXml("odopm", "inspectorateCode", i.Code, "inn", i.INN, "name", i.Name), i.Name, null);
            return inspectorates.Count;
        }

        public string SendSms(string phone, string text) => SmsSend(phone, text, null);

        private static string SmsSend(string phone, string text, string pguId)
        {
            if (string.IsNullOrWhiteSpace(phone)) throw new FaultException("Не указан номер телефона.");
            Record(nameof(SendSms), SendsXml("sms", "phone", phone, "text", text), text, null, null, pguId);
            using (var uow = new UnitOfWork(false))
            {
                var sms = uow.DbSet<SmsMessage>().Add(new SmsMessage { Identifier = Guid.NewGuid().ToString(), Status = SmsStatusConsts.QUEUED, MessageDate = DateTime.Now });
                uow.SaveChanges();
                return sms.Identifier;
            }
        }

        public int SmsRequestStatus()
        {
            using (var uow = new UnitOfWork(false))
            {
                var list = new SmsMessageDAO(uow).GetMessagesForStatusRequest(SmsStatusDays, SmsStatusMax);
                foreach (var m in list)
                {
                    m.Status = m.Status == SmsStatusConsts.QUEUED ? SmsStatusConsts.SENT : m.Status == SmsStatusConsts.SENT ? SmsStatusConsts.DIRECTED : SmsStatusConsts.DELIVERED;
                    m.StatusDate = DateTime.Now;
                }
                uow.SaveChanges();
                return list.Count;
            }
        }

        /// <summary>Одно сообщение ГЭПС на элемент (лицо, ключ объекта, параметры) по шаблону mnemonic.</summary>
        private static int GepsSend(string mnemonic, IEnumerable<(long? person, string key, string xml)> items)
        {
            int sent = 0;
            using (var uow = new UnitOfWork(false))
            {
                var template = new GEPSTemplateDAO(uow).GetByMnemonic(mnemonic) ?? throw new FaultException("Не найден шаблон ГЭПС " + mnemonic + ".");
                var dao = new GEPSMessageDAO(uow);
                foreach (var (person, key, xml) in items ?? Enumerable.Empty<(long?, string, string)>())
                {
                    if (dao.GetMessage(template.Id, GEPSAdapterTypeEnum.GEPS, key) != null) continue;
                    long questionId = Record(mnemonic, xml, key, null, person);
                    dao.Add(new GEPSMessage { GEPSTemplate_Id = template.Id, GEPSAdapterType_Id = (long)GEPSAdapterTypeEnum.GEPS, ObjectKey = key, Params = xml, Person_Id = person, MessageDate = DateTime.Now, SMEVQuestion_Id = questionId });
                    uow.SaveChanges();
                    sent++;
                }
            }
            return sent;
        }

        private static IEnumerable<(long?, string, string)> GepsItems(List<CarView> list)
            => list?.Select(c => (c.Person_Id, c.RegNumber + ":" + c.CheckupDate?.ToString("yyyy-MM-dd"), SendsXml("car", "regNumber", c.RegNumber, "checkupDate", c.CheckupDate)));

        private static IEnumerable<(long?, string, string)> GepsItems(List<RegisterCertificateView> list)
            => list?.Select(c => (c.Person_Id, c.Number + ":" + c.EndDate?.ToString("yyyy-MM-dd"), SendsXml("certificate", "number", c.Number, "endDate", c.EndDate)));

        private static IEnumerable<(long?, string, string)> GepsItems(List<AdministrativeViolationViewForGeps> list)
            => list?.Select(v => (v.Person_Id, v.Number, SendsXml("violation", "number", v.Number, "decisionDate", v.DecisionDate, "sum", v.Sum)));

        public int GEPSSendCheckupMessage(List<CarView> list) => GepsSend(nameof(GEPSSendCheckupMessage), GepsItems(list));
        public int GEPSSendCheckupMessageNotification1(List<CarView> list) => GepsSend(nameof(GEPSSendCheckupMessageNotification1), GepsItems(list));
        public int GEPSSendCheckupMessageNotification2(List<CarView> list) => GepsSend(nameof(GEPSSendCheckupMessageNotification2), GepsItems(list));
        public int GEPSSendCheckupExpiredMessage(List<CarView> list) => GepsSend(nameof(GEPSSendCheckupExpiredMessage), GepsItems(list));
        public int GEPSSendCertificateMessageNotification1(List<RegisterCertificateView> list) => GepsSend(nameof(GEPSSendCertificateMessageNotification1), GepsItems(list));
        public int GEPSSendCertificateMessageNotification2(List<RegisterCertificateView> list) => GepsSend(nameof(GEPSSendCertificateMessageNotification2), GepsItems(list));
        public int GEPSSendCertificateBeforeExpireMessage(List<RegisterCertificateView> list) => GepsSend(nameof(GEPSSendCertificateBeforeExpireMessage), GepsItems(list));
        public int GEPSSendCertificateExpiredMessage(List<RegisterCertificateView> list) => GepsSend(nameof(GEPSSendCertificateExpiredMessage), GepsItems(list));
        public int GEPSSendPenaltyNotPaidMessage(List<AdministrativeViolationViewForGeps> list) => GepsSend(nameof(GEPSSendPenaltyNotPaidMessage), GepsItems(list));
        public int GEPSSendPenaltyPaidMessage(List<AdministrativeViolationViewForGeps> list) => GepsSend(nameof(GEPSSendPenaltyPaidMessage), GepsItems(list));

        public byte[] SignEsiaMessage(byte[] message)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(message);
        }

        public string SudirGetAuthorizationUrl(string redirectUri)
        {
            var url = SudirAuthorizationUrl;
            return url + (url.Contains("?") ? "&" : "?") + "response_type=code&redirect_uri=" + Uri.EscapeDataString(redirectUri ?? "");
        }

        public Inspector SudirAuthorizeInspector(string code, string redirectUri)
        {
            if (!long.TryParse(code, out long id)) return null;
            using (var uow = new UnitOfWork(false))
                return uow.DbSet<Inspector>().FirstOrDefault(i => i.Id == id);
        }
    }
}
