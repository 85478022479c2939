// FSSP (bailiffs) operations of the SMEV service's stand-in. Rules:
// - FSSPRequest builds the enforcement document (<FSSPDocument>, the format of FSSPMainBodyFormatFactory.cs) from the
//   violation, its decision, the inspector's inspectorate and the bank details given; ExternalKey is a new Guid.
// - FSSPRequestCancel builds the statement (<FSSPCancel>) for a sent request: its ExternalKey, and as DeloNum the number
//   the FSSP gives the proceedings, computed from the request ("<request id>/<send year yy>/<FSSP code>-ИП"); the texts
//   for a recall, the sum and date for a debt change, nothing more for another type.
// - GetSingZip zips the text as <fileName> with <fileName>.sig, a stand-in for the CryptoPro signature: the Base64
//   SHA-256 of the text.
// - FSSPRequestMain / FSSPRequestMainCancel take the text back out of the archive ("<name>.xml"), record the message as
//   an SMEVQuestion and return its id as the message id.
using System;
using System.Data.Entity;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts.NSI;
using IS.GTNExpert.DAL.AdministrativeViolation;
using IS.GTNExpert.DAL.Common;

namespace Stubs
{
    public partial class SMEVServiceStub
    {
        public string FSSPRequest(long administrativeViolationId, long inspId, string bankName, string bik, string bankAccount)
        {
            using (var uow = new UnitOfWork(false))
            {
                var violation = new AdministrativeViolationDAO(uow).GetById(administrativeViolationId)
                                ?? throw new ApplicationException("Правонарушение " + administrativeViolationId + " не найдено.");
                var inspector = uow.DbSet<Inspector>().Include(x => x.Inspectorate).FirstOrDefault(x => x.Id == inspId)
                                ?? throw new ApplicationException("Инспектор " + inspId + " не найден.");
                var creditor = inspector.Inspectorate ?? new Inspectorate();
                return new XElement("FSSPDocument",
                    new XElement("ExternalKey", Guid.NewGuid()),
                    new XElement("ViolationId", violation.Id),
                    new XElement("DecisionId", violation.AdministrationViolationDecision_Id),
                    new XElement("Creditor", new XElement("Name", creditor.LongPrintName ?? creditor.Name), new XElement("INN", creditor.INN),
                        new XElement("KPP", creditor.KPP), new XElement("OGRN", creditor.OGRN), new XElement("TerritoryFSSPCode", creditor.TerritoryFSSPCode)),
                    new XElement("Bank", new XElement("Name", bankName), new XElement("BIK", bik), new XElement("Account", bankAccount)),
                    new XElement("Inspector", inspId)).ToString();
            }
        }

        public string FSSPRequestCancel(long fsspRequestServiceId, long inspId, string textCancel, string textShortCancel, int type, decimal? sumNew, DateTime? datePay)
        {
            using (var uow = new UnitOfWork(false))
            {
                var request = new FSSPRequestServiceDAO(uow).GetById(fsspRequestServiceId)
                              ?? throw new ApplicationException("Заявка ФССП " + fsspRequestServiceId + " не найдена.");
                var root = new XElement("FSSPCancel", new XElement("ExternalKey", request.ExternalKey),
                    new XElement("DeloNum", $"{request.Id}/{request.SendDate:yy}/{request.CodeFssp}-ИП"));
                if (type == FSSPRequestServiceCancelTypeConsts.I_REQ_SPI_REFUSE)
                    root.Add(new XElement("TextCancel", textCancel), new XElement("TextShortCancel", textShortCancel));
                else if (type == FSSPRequestServiceCancelTypeConsts.I_OP_CS_NOTECALL_ENDDBT)
                    root.Add(new XElement("SumNew", sumNew.HasValue ? XmlConvert.ToString(sumNew.Value) : null),
                        new XElement("DatePay", datePay?.ToString("yyyy-MM-dd")));
                root.Add(new XElement("Inspector", inspId));
                return root.ToString();
            }
        }

        public byte[] GetSingZip(string xml, string fileName)
        {
            var text = Encoding.UTF8.GetBytes(xml ?? "");
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    FsspAddEntry(zip, fileName, text);
                    using (var sha = SHA256.Create())
                        FsspAddEntry(zip, fileName + ".sig", Encoding.ASCII.GetBytes(Convert.ToBase64String(sha.ComputeHash(text))));
                }
                return stream.ToArray();
            }
        }

        public string FSSPRequestMain(byte[] archive, string archiveName, string docType, string fileNumber, string fileTypeCode, string receiverDepartment, string copiesCount, string externalKey, long inspId)
        {
            return Record("ФССП", FsspReadArchive(archive, archiveName), $"{docType} № {fileNumber}, код ФССП {fileTypeCode}, подразделение {receiverDepartment}, ключ {externalKey}", inspId).ToString();
        }

        public string FSSPRequestMainCancel(byte[] archive, string fileName, string docType, string numRequest, string uidDocument, string regionCode, string deloNum, string externalKey, int typeQuery, long inspId)
        {
            return Record("ФССП", FsspReadArchive(archive, fileName), $"{docType} ({typeQuery}) по ИД № {numRequest}, ИП {deloNum}, код {regionCode}, ключ {externalKey}", inspId).ToString();
        }

        private static void FsspAddEntry(ZipArchive zip, string name, byte[] content)
        {
            using (var entry = zip.CreateEntry(name).Open())
                entry.Write(content, 0, content.Length);
        }

        /// <summary>Текст документа name.xml из подписанного архива</summary>
        private static string FsspReadArchive(byte[] archive, string name)
        {
            using (var zip = new ZipArchive(new MemoryStream(archive), ZipArchiveMode.Read))
            {
                var entry = zip.GetEntry(name + ".xml") ?? throw new ApplicationException("В архиве нет документа " + name + ".xml.");
                using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }
    }
}
