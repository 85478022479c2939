// Stand-in for the SMEV service's GIS GMP sending operations: charges, refunds and quittances.
// Rules:
// - Every charge sent (AddCharge, AddClientSignedCharge, AddClientSignedChargeSmev3) becomes a package: an SMEVQuestion of
//   type "ГИС ГМП Начисление" whose SMEVIdentifire is the package id and QueryXML the charge message.
// - The registry decides a package GisGmpProcessingSeconds after it arrived (setting SMEVServiceGisGmpProcessingSeconds,
//   default 0: the first check decides). A check before then answers "Обработка начисления еще НЕ ЗАВЕРШЕНА".
// - A charge without its date (ChangeDate) is rejected with "... не указана дата начисления"; any other is accepted (null).
// - AddCharge (unsigned): with processing time 0 the registry decides on arrival: an accepted charge answers null, a
//   rejected one is refused with the rejection text; above 0 it answers the package id, to be checked later.
// - A refund becomes a package of type "ГИС ГМП Возврат": when the registry decides at once it is accepted and null is
//   returned, otherwise its package id.
// - Quittances and annulments are recorded as answered SMEVQuestions and their ids returned.
// - Signed messages must carry an XML signature (ds:Signature); without CryptoPro it is not verified.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;

namespace Stubs
{
    public partial class SMEVServiceStub
    {
        /// <summary>Время обработки пакета в ГИС ГМП, секунд (настройка заглушки).</summary>
        public static int GisGmpProcessingSeconds = int.Parse(ConfigurationManager.AppSettings["SMEVServiceGisGmpProcessingSeconds"] ?? "0");
        const string GisGmpChargeType = "ГИС ГМП Начисление";
        const string GisGmpPending = "Обработка начисления еще НЕ ЗАВЕРШЕНА";

        public string GetChargeMessageForAdd(GISGMPCharge charge) => GisGmpChargeXml(charge, null);

        public string GetChargeMessageForAddSmev3(out string packageId, GISGMPCharge charge)
        {
            packageId = Guid.NewGuid().ToString();
            return GisGmpChargeXml(charge, packageId);
        }

        public string AddCharge(GISGMPCharge charge)
        {
            var packageId = GisGmpAddPackage(Guid.NewGuid().ToString(), GisGmpChargeXml(charge, null));
            if (GisGmpProcessingSeconds > 0)
                return packageId;
            var error = CheckPackage(packageId);
            if (error != null)
                throw new FaultException(error);
            return null;
        }

        public string AddClientSignedCharge(string signedXml, long chargeId) => GisGmpAddPackage(Guid.NewGuid().ToString(), GisGmpSignedCharge(signedXml, chargeId));

        public string AddClientSignedChargeSmev3(string signedXml, GISGMPCharge charge)
        {
            var packageId = (string)XElement.Parse(GisGmpSignedCharge(signedXml, charge.Id)).Attribute("PackageId");
            if (string.IsNullOrEmpty(packageId))
                throw new FaultException("В сообщении нет идентификатора пакета");
            return GisGmpAddPackage(packageId, signedXml);
        }

        public string GetCheckPackageMessage(string packageId) => new XElement("CheckPackage", new XAttribute("PackageId", packageId)).ToString();

        public string CheckPackageClientSigned(string signedXml, string packageId)
        {
            GisGmpRequireSigned(signedXml);
            return CheckPackage(packageId);
        }

        public string CheckPackage(string packageId)
        {
            using (var uow = new UnitOfWork(false))
            {
                var package = uow.DbSet<SMEVQuestion>().FirstOrDefault(q => q.SMEVIdentifire == packageId && q.Type == GisGmpChargeType);
                if (package == null)
                    return "Пакет " + packageId + " не найден";
                if (package.QueryDate.AddSeconds(GisGmpProcessingSeconds) > DateTime.Now)
                    return GisGmpPending;
                var charge = XElement.Parse(package.QueryXML).DescendantsAndSelf("Charge").First();
                var error = charge.Attribute("ChangeDate") == null ? "Начисление " + (string)charge.Attribute("Id") + " отклонено: не указана дата начисления" : null;
                package.IsGotResult = true;
                package.ResultText = package.ShortResultText = error ?? "Начисление принято";
                uow.SaveChanges();
                return error;
            }
        }

        public string AddRefund(GISGMPRefund refund)
        {
            var packageId = Guid.NewGuid().ToString();
            var xml = new XElement("Refund", new XAttribute("Id", refund.Id)).ToString();
            using (var uow = new UnitOfWork(false))
            {
                var dao = new SMEVQuestionDAO(uow);
                var package = dao.GetById(dao.CreateSmevQuestion(xml, packageId, null, "ГИС ГМП Возврат", "Возврат " + refund.Id, null));
                if (GisGmpProcessingSeconds > 0)
                    return packageId;
                package.IsGotResult = true;
                package.ResultText = package.ShortResultText = "Возврат принят";
                uow.SaveChanges();
                return null;
            }
        }

        public long? SendQuittance(string chargeId, List<string> paymentIds, long inspId) => GisGmpQuittance("ГИС ГМП Квитанция", chargeId, paymentIds, inspId);

        public long? SendQuittanceWithoutPayment(string chargeId, long inspId) => GisGmpQuittance("ГИС ГМП Квитанция", chargeId, null, inspId);

        public long? SendAnnulmentQuittance(string chargeId, List<string> paymentIds, long inspId) => GisGmpQuittance("ГИС ГМП Аннулирование квитанции", chargeId, paymentIds, inspId);

        public long? SendAnnulmentQuittanceWithoutPayment(string chargeId, long inspId) => GisGmpQuittance("ГИС ГМП Аннулирование квитанции", chargeId, null, inspId);

        static string GisGmpChargeXml(GISGMPCharge charge, string packageId)
        {
            return new XElement("ChargeMessage", packageId == null ? null : new XAttribute("PackageId", packageId),
                new XElement("Charge", new XAttribute("Id", charge.Id),
                    charge.PguId == null ? null : new XAttribute("PguId", charge.PguId),
                    charge.ChangeDate == null ? null : new XAttribute("ChangeDate", charge.ChangeDate.Value))).ToString();
        }

        static void GisGmpRequireSigned(string signedXml)
        {
            if (!XDocument.Parse(signedXml).Descendants(XName.Get("Signature", "http://www.w3.org/2000/09/xmldsig#")).Any())
                throw new FaultException("Сообщение не подписано ЭП");
        }

        /// <summary>Проверяет подпись и что сообщение относится к начислению chargeId; возвращает сообщение.</summary>
        static string GisGmpSignedCharge(string signedXml, long chargeId)
        {
            GisGmpRequireSigned(signedXml);
            var charge = XElement.Parse(signedXml).DescendantsAndSelf("Charge").FirstOrDefault();
            if ((long?)charge?.Attribute("Id") != chargeId)
                throw new FaultException("Подписанное сообщение не относится к начислению " + chargeId);
            return signedXml;
        }

        static string GisGmpAddPackage(string packageId, string xml)
        {
            var charge = XElement.Parse(xml).DescendantsAndSelf("Charge").First();
            using (var uow = new UnitOfWork(false))
                new SMEVQuestionDAO(uow).CreateSmevQuestion(xml, packageId, null, GisGmpChargeType, "Начисление " + (string)charge.Attribute("Id"), null, (string)charge.Attribute("PguId"));
            return packageId;
        }

        static long? GisGmpQuittance(string type, string chargeId, List<string> paymentIds, long inspId)
        {
            var xml = new XElement("Quittance", new XAttribute("ChargeId", chargeId), paymentIds?.Select(p => new XElement("PaymentId", p)));
            var id = Record(type, xml.ToString(), "Квитанция " + chargeId, inspId, billId: chargeId);
            using (var uow = new UnitOfWork(false))
            {
                var question = new SMEVQuestionDAO(uow).GetById(id);
                question.IsGotResult = true;
                question.ResultText = question.ShortResultText = "Квитанция по начислению " + chargeId + " принята, платежей: " + (paymentIds?.Count ?? 0);
                uow.SaveChanges();
                return question.Id;
            }
        }
    }
}
