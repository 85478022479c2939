// Stand-in's agency requests: FNS (EGRUL/EGRIP), federal licence, accreditation, GIBDD (MVD), FNS divisions, RSA, Rosreestr.
// Rule: a request is recorded as a waiting SMEVQuestion whose QueryXML (<Query Type="…">) holds the request's non-empty
// arguments, whose Question lists them ("Name=value; …") and whose Type is the name the library looks for; its id is returned.
// A GIBDD request also stores its operation id on the question (Operation_Id), where the library looks it up.
// The agency is not rebuilt: an answer operation takes the waiting question of its types (by queryId, else by SMEV id),
// stores ResultXml = <Response Type="…"> with the query's fields and ResultText = "<Type>: сведения по запросу <fields>",
// marks it answered and returns its id; an unknown, already answered or other-type question gives 0.
// Rosreestr: an invalid parameter (RosregisterQueryParam.IsValidate) is refused with a fault carrying its message.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml;
using System.Xml.Linq;
using IS.GTNExpert.Core.Data.Consts.SMEV;
using IS.GTNExpert.Core.Data.SMEV3.FGISEGRN;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;

namespace Stubs
{
    public partial class SMEVServiceStub
    {
        public long FNSRequest(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip)
            => AgRecord(isUL ? "ФНС/ЕГРЮЛ" : "ФНС/ЕГРИП", inspId, personId, epguId, "INN", inn, "OGRN", ogrn, "OGRNIP", ogrnip);

        public long FNSFullRequest(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip)
            => AgRecord(isUL ? "ФНС/ЕГРЮЛПолные" : "ФНС/ЕГРИППолные", inspId, personId, epguId, "INN", inn, "OGRN", ogrn, "OGRNIP", ogrnip);

        public long FNSRequestSmev3(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip)
            => AgRecord(isUL ? "ФНС/ЕГРЮЛ (СМЭВ3)" : "ФНС/ЕГРИП (СМЭВ3)", inspId, personId, epguId, "INN", inn, "OGRN", ogrn, "OGRNIP", ogrnip);

        public long GetFNSResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId)
            => AgAnswer(queryId, querySmevId, isUL ? "ФНС/ЕГРЮЛ" : "ФНС/ЕГРИП");

        public long GetFNSFullResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId)
            => AgAnswer(queryId, querySmevId, isUL ? "ФНС/ЕГРЮЛПолные" : "ФНС/ЕГРИППолные");

        public long GetAdministrativeViolationResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId)
            => AgAnswer(queryId, querySmevId, "МВД", "МВД (СМЭВ3)");

        public long FederalLicenseRequest(string inn, string ogrn, long inspId, long? personId, string pguId)
            => AgRecord("ЛИЦЕНЗИЯ", inspId, personId, pguId, "INN", inn, "OGRN", ogrn);

        public long FederalLicenseRequestSmev3(string inn, string ogrn, long? personId, long inspId, string pguId, string referenceMessageId)
            => AgRecord("ЛИЦЕНЗИЯ (СМЭВ3)", inspId, personId, pguId, "INN", inn, "OGRN", ogrn, "ReferenceMessageId", referenceMessageId);

        public long AccreditationeRequest(string number, long inspId, long? personId, bool isDeclaration)
            => AgRecord(isDeclaration ? "РОСАККРЕДИТАЦИЯ/Декларация" : "РОСАККРЕДИТАЦИЯ/Сертификат", inspId, personId, null, "Number", number);

        public long AccreditationRequestSmev3(string number, long? personId, long inspId, bool isDeclaration, string pguId)
            => AgRecord(isDeclaration ? "РОСАККРЕДИТАЦИЯ/Декларация (СМЭВ3)" : "РОСАККРЕДИТАЦИЯ/Сертификат (СМЭВ3)", inspId, personId, pguId, "Number", number);

        public long RequestAdministrativeViolation(bool isUL, long inspId, long? personId, long? operationId, string epguId, DateTime? birthdate, string driverLicenseNum, string surname, string firstName, string middleName, string numDoc, string grz, string uniqNumber)
        {
            long id = AgRecord("МВД", inspId, personId, epguId, "IsUL", isUL, "OperationId", operationId, "Surname", surname, "FirstName", firstName, "MiddleName", middleName,
                "BirthDate", birthdate?.ToString("yyyy-MM-dd"), "DriverLicenseNum", driverLicenseNum, "NumDoc", numDoc, "GRZ", grz, "UniqNumber", uniqNumber);
            using (var uow = new UnitOfWork(false))
            {
                new SMEVQuestionDAO(uow).GetById(id).Operation_Id = operationId;
                uow.SaveChangesWithoutCheck();
            }
            return id;
        }

        public long MVDRequestSmev3(long? personId, long inspId, string epguId, string firstName, string surname, string middleName, DateTime? birthdate, string driverLicenseNum, string grz)
            => AgRecord("МВД (СМЭВ3)", inspId, personId, epguId, "Surname", surname, "FirstName", firstName, "MiddleName", middleName,
                "BirthDate", birthdate?.ToString("yyyy-MM-dd"), "DriverLicenseNum", driverLicenseNum, "GRZ", grz);

        public long FnsDivisionSendMessage(FnsDivisionRequestTypeEnum requestType, long? personId, long inspId, long inspectorateId, string pguId)
            => AgRecord("Подразделения/" + requestType + " (СМЭВ3)", inspId, personId, pguId, "Inspectorate_Id", inspectorateId);

        public long RsaRequestSmev3(long inspId, long? personId, string pguId, string vin, string grz)
            => AgRecord("РСА (СМЭВ3)", inspId, personId, pguId, "VIN", vin, "GRZ", grz);

        public long SendRosregisterQuery(RosregisterQueryParam param)
        {
            if (!param.IsValidate(out var message))
                throw new FaultException(message);
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
                new DataContractSerializer(typeof(RosregisterQueryParam)).WriteObject(writer, param);
            return Record("Росреестр", text.ToString(), "Вид " + param.ActionCode + "; " + param.Request.Code, param.Inspector_Id, param.Person_Id, param.Pgu_Id);
        }

        /// <summary>Записывает запрос: nameValues — пары имя, значение (пустые значения опускаются).</summary>
        private static long AgRecord(string type, long inspId, long? personId, string pguId, params object[] nameValues)
        {
            var query = new XElement("Query", new XAttribute("Type", type));
            for (int i = 0; i < nameValues.Length; i += 2)
                if (!string.IsNullOrEmpty(nameValues[i + 1]?.ToString()))
                    query.Add(new XElement((string)nameValues[i], nameValues[i + 1]));
            return Record(type, query.ToString(), AgFields(query), inspId, personId, pguId);
        }

        private static string AgFields(XElement query) => string.Join("; ", query.Elements().Select(e => e.Name + "=" + e.Value));

        /// <summary>Отвечает на ожидающий запрос одного из типов types; 0 — запроса нет или ответ уже получен.</summary>
        private static long AgAnswer(long? queryId, string smevId, params string[] types)
        {
            using (var uow = new UnitOfWork(false))
            {
                var dao = new SMEVQuestionDAO(uow);
                var question = queryId.HasValue ? dao.GetById(queryId.Value) : dao.GetByIdentifier(smevId);
                if (question == null || question.IsGotResult || !types.Contains(question.Type) || (smevId != null && question.SMEVIdentifire != smevId))
                    return 0;
                var query = XElement.Parse(question.QueryXML);
                question.ResultXml = new XElement("Response", new XAttribute("Type", question.Type), query.Elements()).ToString();
                question.ResultText = question.Type + ": сведения по запросу " + AgFields(query);
                question.ShortResultText = "Ответ получен";
                question.IsGotResult = true;
                uow.SaveChangesWithoutCheck();
                return question.Id;
            }
        }
    }
}
