/*
 * Typed WCF client for the ISMEVService contract: ClientBase builds the channel from a named
 * endpoint configuration with an overriding address. Nearly every method is a one-line call on
 * Channel with the same arguments in the same order, and it returns the service result unchanged,
 * null included. The client keeps no state of its own beyond the channel ClientBase manages, so
 * once that channel faults, later calls on the instance fail and a new client is needed.
 * RequestPaymentsOnListIdentifire and RequestQuittancesOnListIdentifire instead unpack a result
 * object into a list plus an out or ref question id. One FSSPRequestCancel overload fills its last
 * two arguments with null.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts.SMEV;
using IS.GTNExpert.Core.Data.SMEV3.FGISEGRN;
using IS.GTNExpert.Core.Data.View;
using IS.GTNExpert.Core.Model;
using IS.GTNExpert.Platform.Core.Data.Param;
using IS.GTNExpert.Platform.DAL.Common.SMEVServiceReference;

namespace IS.GTNExpert.DAL.Common.SMEVServiceReference
{
    /// <summary>
    /// Клиент сервиса СМЭВ (как сгенерированная ссылка на службу). Сигнатуры — те, что вызывает SMEVAgent.
    /// </summary>
    public class SMEVServiceClient : ClientBase<ISMEVService>
    {
        /// <summary>
        /// endpointConfigurationName selects the endpoint element that supplies the binding and
        /// contract settings, and remoteAddress replaces the address written there; ClientBase
        /// throws if no endpoint of that name exists for ISMEVService.
        /// </summary>
        public SMEVServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }

        /// <summary>
        /// Takes inspId before personId, unlike AccreditationRequestSmev3; because a long converts
        /// implicitly to long?, swapping the two at a call site still compiles.
        /// </summary>
        public long AccreditationeRequest(string number, long inspId, long? personId, bool isDeclaration) => Channel.AccreditationeRequest(number, inspId, personId, isDeclaration);
        /// <summary>
        /// Here personId comes before inspId, and pguId is passed through as given, null included.
        /// </summary>
        public long AccreditationRequestSmev3(string number, long? personId, long inspId, bool isDeclaration, string pguId) => Channel.AccreditationRequestSmev3(number, personId, inspId, isDeclaration, pguId);
        /// <summary>
        /// WCF serializes the charge object, and the service's string reply is returned without
        /// inspection.
        /// </summary>
        public string AddCharge(GISGMPCharge charge) => Channel.AddCharge(charge);
        public string AddClientSignedCharge(string signedXml, long chargeId) => Channel.AddClientSignedCharge(signedXml, chargeId);
        /// <summary>
        /// Sends both the signed XML and the charge object in one call, whereas
        /// AddClientSignedCharge sends only the charge id with the signed XML.
        /// </summary>
        public string AddClientSignedChargeSmev3(string signedXml, GISGMPCharge charge) => Channel.AddClientSignedChargeSmev3(signedXml, charge);
        public string AddClientSignedServiceCatalog(string signedXml) => Channel.AddClientSignedServiceCatalog(signedXml);
        public string AddRefund(GISGMPRefund refund) => Channel.AddRefund(refund);
        /// <summary>
        /// The whole catalog list goes in a single message, so its size is bounded by the binding's
        /// message limits.
        /// </summary>
        public string AddServiceCatalog(List<GISGMPServiceCatalog> catalog) => Channel.AddServiceCatalog(catalog);
        public string CheckPackage(string packageId) => Channel.CheckPackage(packageId);
        /// <summary>
        /// Client-signed counterpart of CheckPackage: the caller supplies signedXml together with
        /// the package id.
        /// </summary>
        public string CheckPackageClientSigned(string signedXml, string packageId) => Channel.CheckPackageClientSigned(signedXml, packageId);
        public string ClientRequestQuittanceChargeStatus(string signedXml) => Channel.ClientRequestQuittanceChargeStatus(signedXml);
        /// <summary>
        /// FNSRequest, FNSFullRequest and FNSRequestSmev3 share one parameter list and differ only
        /// in the service operation they call; isUL, the ids and the three identifiers go through
        /// untouched.
        /// </summary>
        public long FNSRequest(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip) => Channel.FNSRequest(isUL, inspId, personId, epguId, inn, ogrn, ogrnip);
        public long FNSFullRequest(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip) => Channel.FNSFullRequest(isUL, inspId, personId, epguId, inn, ogrn, ogrnip);
        public long FNSRequestSmev3(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip) => Channel.FNSRequestSmev3(isUL, inspId, personId, epguId, inn, ogrn, ogrnip);
        /// <summary>
        /// inspId precedes personId here, while FederalLicenseRequestSmev3 reverses them and adds
        /// referenceMessageId.
        /// </summary>
        public long FederalLicenseRequest(string inn, string ogrn, long inspId, long? personId, string pguId) => Channel.FederalLicenseRequest(inn, ogrn, inspId, personId, pguId);
        public long FederalLicenseRequestSmev3(string inn, string ogrn, long? personId, long inspId, string pguId, string referenceMessageId) => Channel.FederalLicenseRequestSmev3(inn, ogrn, personId, inspId, pguId, referenceMessageId);
        /// <summary>
        /// inspId and inspectorateId are both long and adjacent, so the compiler does not catch a
        /// swap between them at the call site.
        /// </summary>
        public long FnsDivisionSendMessage(FnsDivisionRequestTypeEnum requestType, long? personId, long inspId, long inspectorateId, string pguId) => Channel.FnsDivisionSendMessage(requestType, personId, inspId, inspectorateId, pguId);
        public string FSSPRequest(long administrativeViolationId, long inspId, string bankName, string bik, string bankAccount) => Channel.FSSPRequest(administrativeViolationId, inspId, bankName, bik, bankAccount);
        /// <summary>
        /// The archive bytes travel inline in the message; copiesCount is a string, not a number,
        /// at this boundary.
        /// </summary>
        public string FSSPRequestMain(byte[] archive, string archiveName, string docType, string fileNumber, string fileTypeCode, string receiverDepartment, string copiesCount, string externalKey, long inspId) => Channel.FSSPRequestMain(archive, archiveName, docType, fileNumber, fileTypeCode, receiverDepartment, copiesCount, externalKey, inspId);
        /// <summary>
        /// Adds an int typeQuery before inspId; FSSPRequestMain has no such argument.
        /// </summary>
        public string FSSPRequestMainCancel(byte[] archive, string fileName, string docType, string numRequest, string uidDocument, string regionCode, string deloNum, string externalKey, int typeQuery, long inspId) => Channel.FSSPRequestMainCancel(archive, fileName, docType, numRequest, uidDocument, regionCode, deloNum, externalKey, typeQuery, inspId);
        /// <summary>
        /// Each GEPS method sends its whole list in one call and returns the service's int
        /// unchanged; an empty list is forwarded as is.
        /// </summary>
        public int GEPSSendCheckupMessage(List<CarView> list) => Channel.GEPSSendCheckupMessage(list);
        public int GEPSSendCheckupMessageNotification1(List<CarView> list) => Channel.GEPSSendCheckupMessageNotification1(list);
        public int GEPSSendCheckupMessageNotification2(List<CarView> list) => Channel.GEPSSendCheckupMessageNotification2(list);
        public int GEPSSendCheckupExpiredMessage(List<CarView> list) => Channel.GEPSSendCheckupExpiredMessage(list);
        /// <summary>
        /// Certificate notifications take RegisterCertificateView lists, checkup ones take CarView
        /// lists and penalty ones take AdministrativeViolationViewForGeps lists.
        /// </summary>
        public int GEPSSendCertificateMessageNotification1(List<RegisterCertificateView> list) => Channel.GEPSSendCertificateMessageNotification1(list);
        public int GEPSSendCertificateMessageNotification2(List<RegisterCertificateView> list) => Channel.GEPSSendCertificateMessageNotification2(list);
        public int GEPSSendCertificateBeforeExpireMessage(List<RegisterCertificateView> list) => Channel.GEPSSendCertificateBeforeExpireMessage(list);
        public int GEPSSendCertificateExpiredMessage(List<RegisterCertificateView> list) => Channel.GEPSSendCertificateExpiredMessage(list);
        public int GEPSSendPenaltyNotPaidMessage(List<AdministrativeViolationViewForGeps> list) => Channel.GEPSSendPenaltyNotPaidMessage(list);
        public int GEPSSendPenaltyPaidMessage(List<AdministrativeViolationViewForGeps> list) => Channel.GEPSSendPenaltyPaidMessage(list);
        /// <summary>
        /// The response getters identify the earlier query by querySmevId and the optional queryId,
        /// both passed through as given.
        /// </summary>
        public long GetFNSResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId) => Channel.GetFNSResponse(isUL, inspId, personId, querySmevId, queryId);
        public long GetFNSFullResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId) => Channel.GetFNSFullResponse(isUL, inspId, personId, querySmevId, queryId);
        public long GetAdministrativeViolationResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId) => Channel.GetAdministrativeViolationResponse(isUL, inspId, personId, querySmevId, queryId);
        public string GetChargeBillId(long chargeId) => Channel.GetChargeBillId(chargeId);
        public string GetChargeMessageForAdd(GISGMPCharge charge) => Channel.GetChargeMessageForAdd(charge);
        /// <summary>
        /// The channel call fills the out packageId directly, because it is forwarded as an out
        /// argument rather than unpacked from a result object.
        /// </summary>
        public string GetChargeMessageForAddSmev3(out string packageId, GISGMPCharge charge) => Channel.GetChargeMessageForAddSmev3(out packageId, charge);
        public string GetCheckPackageMessage(string packageId) => Channel.GetCheckPackageMessage(packageId);
        public SMEVServiceGISGMPInfo GetGisGmpInfo() => Channel.GetGisGmpInfo();
        /// <summary>
        /// netMachineId may be null and is forwarded as null; GetGisGmpInfo is the variant without
        /// it.
        /// </summary>
        public SMEVServiceGISGMPInfo GetGisGmpInfoWithSession(long? netMachineId) => Channel.GetGisGmpInfoWithSession(netMachineId);
        public string GetRefundId(long refundId, DateTime refundDate) => Channel.GetRefundId(refundId, refundDate);
        public string GetRequestCatalogMessage() => Channel.GetRequestCatalogMessage();
        public string GetRequestPaymentsByChargeMessage(string chargeId) => Channel.GetRequestPaymentsByChargeMessage(chargeId);
        public string GetRequestQuittancesByChargeMessage(string chargeId) => Channel.GetRequestQuittancesByChargeMessage(chargeId);
        /// <summary>
        /// Null dates are forwarded as null; no default period is applied on this side.
        /// </summary>
        public string GetRequestPaymentsByPeriodMessage(DateTime? beginDate, DateTime? endDate) => Channel.GetRequestPaymentsByPeriodMessage(beginDate, endDate);
        public string GetRequestQuittancesByPeriodMessage(DateTime? beginDate, DateTime? endDate) => Channel.GetRequestQuittancesByPeriodMessage(beginDate, endDate);
        /// <summary>
        /// Both identifier lists and the period go into one message; the OnListIdentifire variants
        /// below take no charge identifiers.
        /// </summary>
        public string GetRequestPaymentsFullMessage(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate) => Channel.GetRequestPaymentsFullMessage(payerIdentifiers, chargeIdentifiers, beginDate, endDate);
        public string GetRequestQuittancesFullMessage(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate) => Channel.GetRequestQuittancesFullMessage(payerIdentifiers, chargeIdentifiers, beginDate, endDate);
        public string GetRequestPaymentsOnListIdentifireMessage(List<string> payerIdentifiers, DateTime? beginDate) => Channel.GetRequestPaymentsOnListIdentifireMessage(payerIdentifiers, beginDate);
        public string GetRequestQuittancesOnListIdentifireMessage(List<string> payerIdentifiers, DateTime? beginDate) => Channel.GetRequestQuittancesOnListIdentifireMessage(payerIdentifiers, beginDate);
        public string GetRequestQuittanceChargeStatusMessage(GISGMPCharge charge) => Channel.GetRequestQuittanceChargeStatusMessage(charge);
        public string GetServiceCatalogMessageForAdd(List<GISGMPServiceCatalog> catalog) => Channel.GetServiceCatalogMessageForAdd(catalog);
        public byte[] GetSingZip(string xml, string fileName) => Channel.GetSingZip(xml, fileName);
        /// <summary>
        /// The check result comes back as IsValid plus Message, and this method does not act on it.
        /// </summary>
        public ValidateResultSmevAgent IsChargeBillIdUnique(ParamSmevAgent param) => Channel.IsChargeBillIdUnique(param);
        /// <summary>
        /// firstName precedes surname here, while RequestAdministrativeViolation takes surname
        /// first; both compile if the strings are swapped.
        /// </summary>
        public long MVDRequestSmev3(long? personId, long inspId, string epguId, string firstName, string surname, string middleName, DateTime? birthdate, string driverLicenseNum, string grz) => Channel.MVDRequestSmev3(personId, inspId, epguId, firstName, surname, middleName, birthdate, driverLicenseNum, grz);
        public void PublishGasu(long epguServiceGroupId) => Channel.PublishGasu(epguServiceGroupId);
        /// <summary>
        /// Thirteen positional arguments, many of them adjacent strings; the compiler cannot catch
        /// a misordered surname, firstName, middleName, numDoc or grz, so callers must keep this
        /// exact order.
        /// </summary>
        public long RequestAdministrativeViolation(bool isUL, long inspId, long? personId, long? operationId, string epguId, DateTime? birthdate, string driverLicenseNum, string surname, string firstName, string middleName, string numDoc, string grz, string uniqNumber) => Channel.RequestAdministrativeViolation(isUL, inspId, personId, operationId, epguId, birthdate, driverLicenseNum, surname, firstName, middleName, numDoc, grz, uniqNumber);
        public string RequestCatalogSigned(string signedXml) => Channel.RequestCatalogSigned(signedXml);
        public int RequestChargeStatus(List<string> chargeIdentifiers) => Channel.RequestChargeStatus(chargeIdentifiers);
        public int RequestCharges(string payerIdentifier) => Channel.RequestCharges(payerIdentifier);
        public int RequestChargesOnListIdentifire(List<string> payerIdentifiers) => Channel.RequestChargesOnListIdentifire(payerIdentifiers);
        /// <summary>
        /// typeQuery is optional and forwarded as null when absent; the payment list is returned as
        /// the service sends it.
        /// </summary>
        public List<GISGMPPayment> RequestPaymentsByCharge(string chargeId, long inspId, long? typeQuery) => Channel.RequestPaymentsByCharge(chargeId, inspId, typeQuery);
        public List<GISGMPQuittance> RequestQuittancesByCharge(string chargeId, long inspId, long? typeQuery) => Channel.RequestQuittancesByCharge(chargeId, inspId, typeQuery);
        public List<GISGMPPayment> RequestPaymentsByPeriod(DateTime? beginDate, DateTime? endDate, long inspId) => Channel.RequestPaymentsByPeriod(beginDate, endDate, inspId);
        public List<GISGMPQuittance> RequestQuittancesByPeriod(DateTime? beginDate, DateTime? endDate, long inspId) => Channel.RequestQuittancesByPeriod(beginDate, endDate, inspId);
        /// <summary>
        /// personId is a plain long here, while RequestPaymentsOnListIdentifire takes it as long?.
        /// </summary>
        public List<GISGMPPayment> RequestPaymentsFull(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate, long inspId, long personId) => Channel.RequestPaymentsFull(payerIdentifiers, chargeIdentifiers, beginDate, endDate, inspId, personId);
        public List<GISGMPQuittance> RequestQuittancesFull(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate, long inspId, long personId) => Channel.RequestQuittancesFull(payerIdentifiers, chargeIdentifiers, beginDate, endDate, inspId, personId);
        public List<GISGMPPayment> RequestPaymentsSigned(string signedXml) => Channel.RequestPaymentsSigned(signedXml);
        public List<GISGMPQuittance> RequestQuittancesSigned(string signedXml) => Channel.RequestQuittancesSigned(signedXml);
        public List<string> RequestQuittanceChargeStatus(GISGMPCharge charge) => Channel.RequestQuittanceChargeStatus(charge);
        public int RequestServiceCatalog() => Channel.RequestServiceCatalog();
        public long RsaRequestSmev3(long inspId, long? personId, string pguId, string vin, string grz) => Channel.RsaRequestSmev3(inspId, personId, pguId, vin, grz);
        public void SendAnnotation(List<EPGUPhotocopy> files, string pguId) => Channel.SendAnnotation(files, pguId);
        /// <summary>
        /// The long? result is returned as the service gives it, so callers see null whenever the
        /// service returns none.
        /// </summary>
        public long? SendAnnulmentQuittance(string chargeId, List<string> paymentIds, long inspId) => Channel.SendAnnulmentQuittance(chargeId, paymentIds, inspId);
        public long? SendAnnulmentQuittanceWithoutPayment(string chargeId, long inspId) => Channel.SendAnnulmentQuittanceWithoutPayment(chargeId, inspId);
        public void SendFns(string fileName, byte[] data, byte[] dataError, long inspId, bool isYear) => Channel.SendFns(fileName, data, dataError, inspId, isYear);
        public long? SendMessageEPGUSmev3(MessageDTO message) => Channel.SendMessageEPGUSmev3(message);
        public int SendOdopmData() => Channel.SendOdopmData();
        public long? SendQuittance(string chargeId, List<string> paymentIds, long inspId) => Channel.SendQuittance(chargeId, paymentIds, inspId);
        public long? SendQuittanceWithoutPayment(string chargeId, long inspId) => Channel.SendQuittanceWithoutPayment(chargeId, inspId);
        public string SendRevisionToERP(long revisionId, long inspId, bool isCorrection) => Channel.SendRevisionToERP(revisionId, inspId, isCorrection);
        /// <summary>
        /// The whole RosregisterQueryParam object goes to the service, which returns a long.
        /// </summary>
        public long SendRosregisterQuery(RosregisterQueryParam param) => Channel.SendRosregisterQuery(param);
        public bool SendSMSStatusMessage(EPGUStatementStatusForSMSDTO dto) => Channel.SendSMSStatusMessage(dto);
        public string SendSms(string phone, string text) => Channel.SendSms(phone, text);
        public int SendStatements(DateTime fromDate) => Channel.SendStatements(fromDate);
        /// <summary>
        /// statusCode is long and inspectorateCode is int here, while SetStatusMQ takes an int
        /// statusCode plus an optional reasonCode and inspId.
        /// </summary>
        public string SetStatusEPGUSmev3(string pguId, string inspectorName, string comment, DateTime statusDate, long statusCode, int inspectorateCode) => Channel.SetStatusEPGUSmev3(pguId, inspectorName, comment, statusDate, statusCode, inspectorateCode);
        public void SetStatusMQ(string pguId, DateTime statusDate, int statusCode, string statusName, int? reasonCode, string note, long? inspId) => Channel.SetStatusMQ(pguId, statusDate, statusCode, statusName, reasonCode, note, inspId);
        public void SetStatusAttractionMQ(string pguId, DateTime statusDate, int statusCode, string statusName, int? reasonCode, string note, long? inspId) => Channel.SetStatusAttractionMQ(pguId, statusDate, statusCode, statusName, reasonCode, note, inspId);
        public byte[] SignEsiaMessage(byte[] message) => Channel.SignEsiaMessage(message);
        public int Smev29Request(string url) => Channel.Smev29Request(url);
        /// <summary>
        /// The target url is sent with each status, so every call names its own destination.
        /// </summary>
        public void Smev29SendStatus(string url, string pguId, long statusCode, string note, string inspectorName, string inspectorPost, bool isFinal, int inspectorateCode) => Channel.Smev29SendStatus(url, pguId, statusCode, note, inspectorName, inspectorPost, isFinal, inspectorateCode);
        public int SmsRequestStatus() => Channel.SmsRequestStatus();
        public void StatusRefreshChargeExternal(string pguId) => Channel.StatusRefreshChargeExternal(pguId);
        /// <summary>
        /// Returns the Inspector that the service builds from the authorization code and redirect
        /// URI.
        /// </summary>
        public Inspector SudirAuthorizeInspector(string code, string redirectUri) => Channel.SudirAuthorizeInspector(code, redirectUri);
        public string SudirGetAuthorizationUrl(string redirectUri) => Channel.SudirGetAuthorizationUrl(redirectUri);

        /// <summary>
        /// Shorter overload: it sends null for sumNew and datePay, the same as calling the longer
        /// overload with those two set to null.
        /// </summary>
        public string FSSPRequestCancel(long fsspRequestServiceId, long inspId, string textCancel, string textShortCancel, int type) => Channel.FSSPRequestCancel(fsspRequestServiceId, inspId, textCancel, textShortCancel, type, null, null);
        /// <summary>
        /// sumNew and datePay are independent, and either may be null on its own.
        /// </summary>
        public string FSSPRequestCancel(long fsspRequestServiceId, long inspId, string textCancel, string textShortCancel, int type, decimal? sumNew, DateTime? datePay) => Channel.FSSPRequestCancel(fsspRequestServiceId, inspId, textCancel, textShortCancel, type, sumNew, datePay);

        /// <summary>
        /// Wraps a channel call that returns PaymentsOnListIdentifireResult, so callers keep an out
        /// parameter for the question id while a single object crosses the wire.
        /// </summary>
        public List<GISGMPPayment> RequestPaymentsOnListIdentifire(out long? questionId, List<string> payerIdentifiers, DateTime? beginDate, long? inspId, string epguId, long? personId)
        {
            // Every argument except the out parameter goes to the service; no question id is sent
            // on this path.
            var result = Channel.RequestPaymentsOnListIdentifire(payerIdentifiers, beginDate, inspId, epguId, personId);
            // Copied from the result before returning, so the out value always reflects the
            // service reply, null included.
            questionId = result.QuestionId;
            return result.Payments;
        }

        /// <summary>
        /// Unlike the payments variant, the incoming questionId is sent to the service and then
        /// overwritten with the id it returns.
        /// </summary>
        public List<GISGMPQuittance> RequestQuittancesOnListIdentifire(ref long? questionId, List<string> payerIdentifiers, DateTime beginDate, long inspId, long personId)
        {
            // The caller's current questionId goes first; beginDate, inspId and personId are
            // non-nullable on this method.
            var result = Channel.RequestQuittancesOnListIdentifire(questionId, payerIdentifiers, beginDate, inspId, personId);
            // Overwrites the caller's value even with null: passing 5 and getting QuestionId null
            // back leaves questionId null.
            questionId = result.QuestionId;
            // Returns the quittance list from the same result object whose id was just copied.
            return result.Quittances;
        }
    }
}
