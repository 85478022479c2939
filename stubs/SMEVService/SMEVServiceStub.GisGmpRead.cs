// Stand-in for the SMEV service's GIS GMP reading operations (payments, quittances, catalogue, charge statuses, ids).
// Rules: GIS GMP's registry is this database. A search is the element GisGmpRequest (attribute kind; PayerIdentifier,
// SupplierBillID, BeginDate, EndDate, Service children): each …Message operation returns it built from its arguments;
// each …Signed one requires an XML-DSig Signature and finds the request again in the document. Rows match when the
// payer is listed (if any are), the bill id (SupplierBillID) is listed (if any are) and the row's day lies within the
// period's days (ends optional); typeQuery only picks the bus protocol, which is not rebuilt. Every request is recorded
// as an SMEVQuestion answered at once: ResultText = what was found, ResultXml = the rows (DataContractSerializer).
// Charges of payers = the bill ids of their quittances; a charge's status: принято (IsSended), в обработке (PackageId),
// отклонено (ErrorText), else не отправлено; a quittance's: сквитировано when its Balance is 0. The catalogue is the
// GISGMPServiceCatalog rows (added or renamed by Code). УИН = charge id in 19 digits + check digit (or the bill id the
// charge holds); refund id = yyMMdd of its date + refund id in 13 digits + check digit.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.Core.Data.Param;

namespace Stubs
{
    public partial class SMEVServiceStub
    {
        private const string GmpCatalog = "Catalog", GmpCatalogAdd = "CatalogAdd", GmpQuittanceStatus = "QuittanceStatus";

        public string GetRequestPaymentsByChargeMessage(string chargeId) => GmpRequest(nameof(GISGMPPayment), null, new[] { chargeId }).ToString();
        public string GetRequestQuittancesByChargeMessage(string chargeId) => GmpRequest(nameof(GISGMPQuittance), null, new[] { chargeId }).ToString();
        public string GetRequestPaymentsByPeriodMessage(DateTime? beginDate, DateTime? endDate) => GmpRequest(nameof(GISGMPPayment), null, null, beginDate, endDate).ToString();
        public string GetRequestQuittancesByPeriodMessage(DateTime? beginDate, DateTime? endDate) => GmpRequest(nameof(GISGMPQuittance), null, null, beginDate, endDate).ToString();
        public string GetRequestPaymentsFullMessage(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate) => GmpRequest(nameof(GISGMPPayment), payerIdentifiers, chargeIdentifiers, beginDate, endDate).ToString();
        public string GetRequestQuittancesFullMessage(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate) => GmpRequest(nameof(GISGMPQuittance), payerIdentifiers, chargeIdentifiers, beginDate, endDate).ToString();
        public string GetRequestPaymentsOnListIdentifireMessage(List<string> payerIdentifiers, DateTime? beginDate) => GmpRequest(nameof(GISGMPPayment), payerIdentifiers, null, beginDate).ToString();
        public string GetRequestQuittancesOnListIdentifireMessage(List<string> payerIdentifiers, DateTime? beginDate) => GmpRequest(nameof(GISGMPQuittance), payerIdentifiers, null, beginDate).ToString();

        public List<GISGMPPayment> RequestPaymentsByCharge(string chargeId, long inspId, long? typeQuery) => GmpFind<GISGMPPayment>(GmpRequest(nameof(GISGMPPayment), null, new[] { chargeId }), inspId, null, null, out _);
        public List<GISGMPQuittance> RequestQuittancesByCharge(string chargeId, long inspId, long? typeQuery) => GmpFind<GISGMPQuittance>(GmpRequest(nameof(GISGMPQuittance), null, new[] { chargeId }), inspId, null, null, out _);
        public List<GISGMPPayment> RequestPaymentsByPeriod(DateTime? beginDate, DateTime? endDate, long inspId) => GmpFind<GISGMPPayment>(GmpRequest(nameof(GISGMPPayment), null, null, beginDate, endDate), inspId, null, null, out _);
        public List<GISGMPQuittance> RequestQuittancesByPeriod(DateTime? beginDate, DateTime? endDate, long inspId) => GmpFind<GISGMPQuittance>(GmpRequest(nameof(GISGMPQuittance), null, null, beginDate, endDate), inspId, null, null, out _);
        public List<GISGMPPayment> RequestPaymentsFull(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate, long inspId, long personId) => GmpFind<GISGMPPayment>(GmpRequest(nameof(GISGMPPayment), payerIdentifiers, chargeIdentifiers, beginDate, endDate), inspId, personId, null, out _);
        public List<GISGMPQuittance> RequestQuittancesFull(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate, long inspId, long personId) => GmpFind<GISGMPQuittance>(GmpRequest(nameof(GISGMPQuittance), payerIdentifiers, chargeIdentifiers, beginDate, endDate), inspId, personId, null, out _);
        public List<GISGMPPayment> RequestPaymentsSigned(string signedXml) => GmpFind<GISGMPPayment>(GmpParse(signedXml, nameof(GISGMPPayment)), null, null, null, out _);
        public List<GISGMPQuittance> RequestQuittancesSigned(string signedXml) => GmpFind<GISGMPQuittance>(GmpParse(signedXml, nameof(GISGMPQuittance)), null, null, null, out _);

        public PaymentsOnListIdentifireResult RequestPaymentsOnListIdentifire(List<string> payerIdentifiers, DateTime? beginDate, long? inspId, string epguId, long? personId)
        {
            var payments = GmpFind<GISGMPPayment>(GmpRequest(nameof(GISGMPPayment), payerIdentifiers, null, beginDate), inspId, personId, epguId, out var id);
            return new PaymentsOnListIdentifireResult { Payments = payments, QuestionId = id };
        }

        /// <summary>A given questionId receives the answer; otherwise a new question is recorded.</summary>
        public QuittancesOnListIdentifireResult RequestQuittancesOnListIdentifire(long? questionId, List<string> payerIdentifiers, DateTime beginDate, long inspId, long personId)
        {
            var quittances = GmpFind<GISGMPQuittance>(GmpRequest(nameof(GISGMPQuittance), payerIdentifiers, null, beginDate), inspId, personId, null, out var id, questionId);
            return new QuittancesOnListIdentifireResult { Quittances = quittances, QuestionId = id };
        }

        public string GetRequestCatalogMessage() => GmpRequest(GmpCatalog).ToString();
        public string GetServiceCatalogMessageForAdd(List<GISGMPServiceCatalog> catalog) => GmpRequest(GmpCatalogAdd, services: catalog).ToString();
        public int RequestServiceCatalog() => (int)GmpCatalogAnswer(GmpRequest(GmpCatalog), out _);

        public string RequestCatalogSigned(string signedXml)
        {
            GmpCatalogAnswer(GmpParse(signedXml, GmpCatalog), out var xml);
            return xml;
        }

        public string AddClientSignedServiceCatalog(string signedXml) => AddServiceCatalog(GmpParse(signedXml, GmpCatalogAdd).Elements("Service")
            .Select(s => new GISGMPServiceCatalog { Code = (string)s.Attribute("Code"), Name = (string)s.Attribute("Name") }).ToList());

        public string AddServiceCatalog(List<GISGMPServiceCatalog> catalog)
        {
            using (var uow = new UnitOfWork(false))
            {
                var set = uow.DbSet<GISGMPServiceCatalog>();
                foreach (var service in catalog)
                {
                    (set.FirstOrDefault(c => c.Code == service.Code) ?? set.Add(new GISGMPServiceCatalog { Code = service.Code })).Name = service.Name;
                }
                uow.SaveChanges();
            }
            return GmpAnswer("ГИС ГМП Каталог (загрузка)", GmpRequest(GmpCatalogAdd, services: catalog), null, null, null, "Загружено услуг: " + catalog.Count, catalog).ToString();
        }

        public int RequestCharges(string payerIdentifier) => RequestChargesOnListIdentifire(new List<string> { payerIdentifier });

        public int RequestChargesOnListIdentifire(List<string> payerIdentifiers)
        {
            var request = GmpRequest(nameof(GISGMPCharge), payerIdentifiers);
            var bills = GmpRows<GISGMPQuittance>(request).Select(q => q.SupplierBillID).Distinct().ToList();
            return (int)GmpAnswer("ГИС ГМП Начисления", request, null, null, null, "Начислений найдено: " + bills.Count, bills);
        }

        public int RequestChargeStatus(List<string> chargeIdentifiers)
        {
            List<string> statuses;
            using (var uow = new UnitOfWork(false))
            {
                var charges = uow.DbSet<GISGMPCharge>().AsNoTracking().Where(c => chargeIdentifiers.Contains(c.SupplierBillID)).ToList();
                statuses = chargeIdentifiers.Select(id => id + ": " + (charges.FirstOrDefault(c => c.SupplierBillID == id) is GISGMPCharge charge
                    ? charge.IsSended ? "принято" : charge.PackageId != null ? "в обработке" : charge.ErrorText != null ? "отклонено: " + charge.ErrorText : "не отправлено"
                    : "не найдено")).ToList();
            }
            return (int)GmpAnswer("ГИС ГМП Статус начислений", GmpRequest("ChargeStatus", null, chargeIdentifiers), null, null, null, string.Join("; ", statuses), statuses);
        }

        public string GetRequestQuittanceChargeStatusMessage(GISGMPCharge charge) => GmpRequest(GmpQuittanceStatus, null, new[] { charge.SupplierBillID }).ToString();
        public List<string> RequestQuittanceChargeStatus(GISGMPCharge charge) => GmpQuittanceStatuses(GmpRequest(GmpQuittanceStatus, null, new[] { charge.SupplierBillID }));
        public string ClientRequestQuittanceChargeStatus(string signedXml) => string.Join("; ", GmpQuittanceStatuses(GmpParse(signedXml, GmpQuittanceStatus)));

        public ValidateResultSmevAgent IsChargeBillIdUnique(ParamSmevAgent param)
        {
            using (var uow = new UnitOfWork(false))
            {
                var taken = uow.DbSet<GISGMPCharge>().Any(c => c.SupplierBillID == param.BillId);
                return new ValidateResultSmevAgent { IsValid = !taken, Message = taken ? "Начисление с УИН " + param.BillId + " уже существует" : null };
            }
        }

        public string GetChargeBillId(long chargeId)
        {
            using (var uow = new UnitOfWork(false))
            {
                var charge = uow.DbSet<GISGMPCharge>().Find(chargeId) ?? throw new FaultException("Начисление " + chargeId + " не найдено");
                return charge.SupplierBillID ?? GmpCheckDigit(chargeId.ToString("D19"));
            }
        }

        public string GetRefundId(long refundId, DateTime refundDate)
        {
            using (var uow = new UnitOfWork(false))
            {
                if (uow.DbSet<GISGMPRefund>().Find(refundId) == null)
                    throw new FaultException("Возврат " + refundId + " не найден");
                return GmpCheckDigit(refundDate.ToString("yyMMdd") + refundId.ToString("D13"));
            }
        }

        /// <summary>Digits + the GIS GMP check digit: weights 1..10 cyclic mod 11; on 10, weights 3..12; on 10 again, 0.</summary>
        private static string GmpCheckDigit(string digits)
        {
            for (var shift = 0; shift <= 2; shift += 2)
            {
                var rest = digits.Select((d, i) => (d - '0') * ((i + shift) % 10 + 1)).Sum() % 11;
                if (rest < 10)
                    return digits + rest;
            }
            return digits + "0";
        }

        private static XElement GmpRequest(string kind, IEnumerable<string> payers = null, IEnumerable<string> charges = null, DateTime? begin = null, DateTime? end = null, IEnumerable<GISGMPServiceCatalog> services = null) =>
            new XElement("GisGmpRequest", new XAttribute("kind", kind),
                payers?.Select(p => new XElement("PayerIdentifier", p)),
                charges?.Select(c => new XElement("SupplierBillID", c)),
                begin.HasValue ? new XElement("BeginDate", begin) : null,
                end.HasValue ? new XElement("EndDate", end) : null,
                services?.Select(s => new XElement("Service", new XAttribute("Code", s.Code ?? ""), new XAttribute("Name", s.Name ?? ""))));

        private static XElement GmpParse(string signedXml, string kind)
        {
            var document = XDocument.Parse(signedXml);
            if (!document.Descendants(XName.Get("Signature", "http://www.w3.org/2000/09/xmldsig#")).Any())
                throw new FaultException("Сообщение не подписано ЭП");
            return document.Descendants("GisGmpRequest").FirstOrDefault(e => (string)e.Attribute("kind") == kind) ?? throw new FaultException("В документе нет запроса " + kind);
        }

        /// <summary>Payments or quittances matching the request, recorded as an answered question.</summary>
        private static List<T> GmpFind<T>(XElement request, long? inspId, long? personId, string pguId, out long questionId, long? answerTo = null) where T : class
        {
            var found = GmpRows<T>(request);
            var type = typeof(T) == typeof(GISGMPPayment) ? "ГИС ГМП Платежи" : "ГИС ГМП Квитанции";
            questionId = GmpAnswer(type, request, inspId, personId, pguId, type + ": найдено " + found.Count, found, answerTo);
            return found;
        }

        private static List<T> GmpRows<T>(XElement request) where T : class
        {
            var payers = request.Elements("PayerIdentifier").Select(e => e.Value).ToList();
            var bills = request.Elements("SupplierBillID").Select(e => e.Value).ToList();
            var begin = ((DateTime?)request.Element("BeginDate"))?.Date;
            var end = ((DateTime?)request.Element("EndDate"))?.Date;
            using (var uow = new UnitOfWork(false))
            {
                return uow.DbSet<T>().AsNoTracking().ToList().Where(x =>
                {
                    var (payer, bill, date) = x is GISGMPPayment p ? (p.PayerIdentifier, p.SupplierBillID, p.PaymentDate) : x is GISGMPQuittance q ? (q.PayerIdentifier, q.SupplierBillID, q.CreationDate) : default;
                    return (payers.Count == 0 || payers.Contains(payer)) && (bills.Count == 0 || bills.Contains(bill))
                        && (begin == null || date?.Date >= begin) && (end == null || date?.Date <= end);
                }).ToList();
            }
        }

        private static List<string> GmpQuittanceStatuses(XElement request)
        {
            var statuses = GmpRows<GISGMPQuittance>(request).Select(q => q.SupplierBillID + ": " + (q.Balance == 0 ? "сквитировано" : "не сквитировано, остаток " + q.Balance)).ToList();
            GmpAnswer("ГИС ГМП Статус квитирования", request, null, null, null, string.Join("; ", statuses), statuses);
            return statuses;
        }

        private static long GmpCatalogAnswer(XElement request, out string catalogXml)
        {
            List<GISGMPServiceCatalog> catalog;
            using (var uow = new UnitOfWork(false))
                catalog = uow.DbSet<GISGMPServiceCatalog>().AsNoTracking().OrderBy(c => c.Code).ToList();
            catalogXml = GmpXml(catalog);
            return GmpAnswer("ГИС ГМП Каталог", request, null, null, null, "Услуг в каталоге: " + catalog.Count, catalog);
        }

        /// <summary>Records the request (or answers question answerTo) with the answer text and the rows found.</summary>
        private static long GmpAnswer<T>(string type, XElement request, long? inspId, long? personId, string pguId, string text, List<T> found, long? answerTo = null)
        {
            var id = answerTo ?? Record(type, request.ToString(), string.Join("; ", request.Elements().Select(e => e.Name.LocalName + " " + e.Value)), inspId, personId, pguId);
            using (var uow = new UnitOfWork(false))
            {
                var question = new SMEVQuestionDAO(uow).GetById(id) ?? throw new FaultException("Запрос " + id + " не найден");
                question.IsGotResult = true;
                question.ResultText = question.ShortResultText = text;
                question.ResultXml = GmpXml(found);
                uow.SaveChanges();
            }
            return id;
        }

        private static string GmpXml<T>(List<T> rows)
        {
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml))
                new DataContractSerializer(typeof(List<T>)).WriteObject(writer, rows);
            return xml.ToString();
        }
    }
}
