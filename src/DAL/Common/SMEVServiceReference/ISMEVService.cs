/*
 * WCF contract for the SMEV service that the client calls; ConfigurationName is the name under
 * which client endpoint configuration refers to it. Its operations cover requests to external
 * registries, GIS GMP charges, payments and quittances, FSSP enforcement documents, GEPS
 * notifications, EPGU statuses, SMS and SUDIR sign-in. Several operations come in pairs: one
 * variant has the service build and send the message, another takes XML the caller already signed
 * as a signedXml string. Many take inspId plus an optional personId to attribute the request.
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
    /// Контракт сервиса СМЭВ (операции, которые вызывает SMEVAgent). Операции-запросы возвращают Id записи SMEVQuestion.
    /// </summary>
    [ServiceContract(ConfigurationName = "SMEVServiceReference.ISMEVService")]
    public interface ISMEVService
    {
        /// <summary>
        /// Parameter order here is inspId then personId, while AccreditationRequestSmev3 takes
        /// personId first. Both are longs, so swapped arguments still compile.
        /// </summary>
        [OperationContract] long AccreditationeRequest(string number, long inspId, long? personId, bool isDeclaration);
        [OperationContract] long AccreditationRequestSmev3(string number, long? personId, long inspId, bool isDeclaration, string pguId);
        /// <summary>
        /// AddCharge passes the charge object. AddClientSignedCharge pairs caller-signed XML with
        /// the charge id, and the Smev3 variant pairs it with the whole charge.
        /// </summary>
        [OperationContract] string AddCharge(GISGMPCharge charge);
        [OperationContract] string AddClientSignedCharge(string signedXml, long chargeId);
        [OperationContract] string AddClientSignedChargeSmev3(string signedXml, GISGMPCharge charge);
        [OperationContract] string AddClientSignedServiceCatalog(string signedXml);
        [OperationContract] string AddRefund(GISGMPRefund refund);
        [OperationContract] string AddServiceCatalog(List<GISGMPServiceCatalog> catalog);
        [OperationContract] string CheckPackage(string packageId);
        [OperationContract] string CheckPackageClientSigned(string signedXml, string packageId);
        [OperationContract] string ClientRequestQuittanceChargeStatus(string signedXml);
        /// <summary>
        /// These three FNS operations share the same parameters in the same order; inn, ogrn and
        /// ogrnip are passed as strings.
        /// </summary>
        [OperationContract] long FNSRequest(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip);
        [OperationContract] long FNSFullRequest(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip);
        [OperationContract] long FNSRequestSmev3(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip);
        /// <summary>
        /// Here inspId precedes personId; FederalLicenseRequestSmev3 reverses them and adds
        /// referenceMessageId.
        /// </summary>
        [OperationContract] long FederalLicenseRequest(string inn, string ogrn, long inspId, long? personId, string pguId);
        [OperationContract] long FederalLicenseRequestSmev3(string inn, string ogrn, long? personId, long inspId, string pguId, string referenceMessageId);
        [OperationContract] long FnsDivisionSendMessage(FnsDivisionRequestTypeEnum requestType, long? personId, long inspId, long inspectorateId, string pguId);
        /// <summary>
        /// Takes the same violation id that FSSPRequestServiceDAO.IsIssueSendedFSSP checks; bank
        /// details travel as plain strings.
        /// </summary>
        [OperationContract] string FSSPRequest(long administrativeViolationId, long inspId, string bankName, string bik, string bankAccount);
        /// <summary>Текст заявления об отзыве ИД (sumNew и datePay заданы только для изменения задолженности).</summary>
        [OperationContract] string FSSPRequestCancel(long fsspRequestServiceId, long inspId, string textCancel, string textShortCancel, int type, decimal? sumNew, DateTime? datePay);
        /// <summary>
        /// The document archive goes as raw bytes with its name, and every other field, copiesCount
        /// included, is a string.
        /// </summary>
        [OperationContract] string FSSPRequestMain(byte[] archive, string archiveName, string docType, string fileNumber, string fileTypeCode, string receiverDepartment, string copiesCount, string externalKey, long inspId);
        /// <summary>
        /// typeQuery is an int and inspId comes last, unlike FSSPRequestMain's field set.
        /// </summary>
        [OperationContract] string FSSPRequestMainCancel(byte[] archive, string fileName, string docType, string numRequest, string uidDocument, string regionCode, string deloNum, string externalKey, int typeQuery, long inspId);
        /// <summary>
        /// GEPS senders take lists of DataContract views. CarView feeds checkup messages,
        /// RegisterCertificateView feeds certificate messages and
        /// AdministrativeViolationViewForGeps feeds penalty messages; each returns an int.
        /// </summary>
        [OperationContract] int GEPSSendCheckupMessage(List<CarView> list);
        [OperationContract] int GEPSSendCheckupMessageNotification1(List<CarView> list);
        [OperationContract] int GEPSSendCheckupMessageNotification2(List<CarView> list);
        [OperationContract] int GEPSSendCheckupExpiredMessage(List<CarView> list);
        [OperationContract] int GEPSSendCertificateMessageNotification1(List<RegisterCertificateView> list);
        [OperationContract] int GEPSSendCertificateMessageNotification2(List<RegisterCertificateView> list);
        [OperationContract] int GEPSSendCertificateBeforeExpireMessage(List<RegisterCertificateView> list);
        [OperationContract] int GEPSSendCertificateExpiredMessage(List<RegisterCertificateView> list);
        [OperationContract] int GEPSSendPenaltyNotPaidMessage(List<AdministrativeViolationViewForGeps> list);
        [OperationContract] int GEPSSendPenaltyPaidMessage(List<AdministrativeViolationViewForGeps> list);
        /// <summary>
        /// The response getters identify the earlier request by its SMEV string id and an optional
        /// stored query id.
        /// </summary>
        [OperationContract] long GetFNSResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId);
        [OperationContract] long GetFNSFullResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId);
        [OperationContract] long GetAdministrativeViolationResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId);
        [OperationContract] string GetChargeBillId(long chargeId);
        [OperationContract] string GetChargeMessageForAdd(GISGMPCharge charge);
        /// <summary>
        /// packageId comes back as an out parameter alongside the message text.
        /// </summary>
        [OperationContract] string GetChargeMessageForAddSmev3(out string packageId, GISGMPCharge charge);
        [OperationContract] string GetCheckPackageMessage(string packageId);
        [OperationContract] SMEVServiceGISGMPInfo GetGisGmpInfo();
        /// <summary>
        /// netMachineId has the same nullable type as the id returned by NetMachineDAO.GetId.
        /// </summary>
        [OperationContract] SMEVServiceGISGMPInfo GetGisGmpInfoWithSession(long? netMachineId);
        [OperationContract] string GetRefundId(long refundId, DateTime refundDate);
        [OperationContract] string GetRequestCatalogMessage();
        [OperationContract] string GetRequestPaymentsByChargeMessage(string chargeId);
        [OperationContract] string GetRequestQuittancesByChargeMessage(string chargeId);
        /// <summary>
        /// Period variants take nullable bounds; the ListIdentifire variants take only a begin
        /// date.
        /// </summary>
        [OperationContract] string GetRequestPaymentsByPeriodMessage(DateTime? beginDate, DateTime? endDate);
        [OperationContract] string GetRequestQuittancesByPeriodMessage(DateTime? beginDate, DateTime? endDate);
        /// <summary>
        /// Full variants filter by payer and charge identifier lists together with the date bounds.
        /// </summary>
        [OperationContract] string GetRequestPaymentsFullMessage(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate);
        [OperationContract] string GetRequestQuittancesFullMessage(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate);
        [OperationContract] string GetRequestPaymentsOnListIdentifireMessage(List<string> payerIdentifiers, DateTime? beginDate);
        [OperationContract] string GetRequestQuittancesOnListIdentifireMessage(List<string> payerIdentifiers, DateTime? beginDate);
        [OperationContract] string GetRequestQuittanceChargeStatusMessage(GISGMPCharge charge);
        [OperationContract] string GetServiceCatalogMessageForAdd(List<GISGMPServiceCatalog> catalog);
        [OperationContract] byte[] GetSingZip(string xml, string fileName);
        /// <summary>
        /// The check is wrapped in ParamSmevAgent and ValidateResultSmevAgent rather than plain
        /// parameters.
        /// </summary>
        [OperationContract] ValidateResultSmevAgent IsChargeBillIdUnique(ParamSmevAgent param);
        /// <summary>
        /// Name order is firstName, surname, middleName. RequestAdministrativeViolation orders them
        /// surname, firstName, middleName, and all are strings, so positional calls must follow
        /// each signature.
        /// </summary>
        [OperationContract] long MVDRequestSmev3(long? personId, long inspId, string epguId, string firstName, string surname, string middleName, DateTime? birthdate, string driverLicenseNum, string grz);
        [OperationContract] void PublishGasu(long epguServiceGroupId);
        /// <summary>
        /// Thirteen parameters, most of them strings in a row, so argument order is easy to get
        /// wrong. Here operationId also appears, which no other request takes.
        /// </summary>
        [OperationContract] long RequestAdministrativeViolation(bool isUL, long inspId, long? personId, long? operationId, string epguId, DateTime? birthdate, string driverLicenseNum, string surname, string firstName, string middleName, string numDoc, string grz, string uniqNumber);
        [OperationContract] string RequestCatalogSigned(string signedXml);
        [OperationContract] int RequestChargeStatus(List<string> chargeIdentifiers);
        [OperationContract] int RequestCharges(string payerIdentifier);
        [OperationContract] int RequestChargesOnListIdentifire(List<string> payerIdentifiers);
        /// <summary>
        /// typeQuery is optional here and the result is the list itself, not a question id.
        /// </summary>
        [OperationContract] List<GISGMPPayment> RequestPaymentsByCharge(string chargeId, long inspId, long? typeQuery);
        [OperationContract] List<GISGMPQuittance> RequestQuittancesByCharge(string chargeId, long inspId, long? typeQuery);
        [OperationContract] List<GISGMPPayment> RequestPaymentsByPeriod(DateTime? beginDate, DateTime? endDate, long inspId);
        [OperationContract] List<GISGMPQuittance> RequestQuittancesByPeriod(DateTime? beginDate, DateTime? endDate, long inspId);
        /// <summary>
        /// In the Full variants personId is a non-nullable long, unlike the optional personId in
        /// most requests.
        /// </summary>
        [OperationContract] List<GISGMPPayment> RequestPaymentsFull(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate, long inspId, long personId);
        [OperationContract] List<GISGMPQuittance> RequestQuittancesFull(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate, long inspId, long personId);
        /// <summary>Платежи и Id запроса в одном ответе (Mono теряет out long?).</summary>
        [OperationContract] PaymentsOnListIdentifireResult RequestPaymentsOnListIdentifire(List<string> payerIdentifiers, DateTime? beginDate, long? inspId, string epguId, long? personId);
        /// <summary>
        /// Signed variants take only the caller-signed XML and return parsed results.
        /// </summary>
        [OperationContract] List<GISGMPPayment> RequestPaymentsSigned(string signedXml);
        [OperationContract] List<GISGMPQuittance> RequestQuittancesSigned(string signedXml);
        [OperationContract] List<string> RequestQuittanceChargeStatus(GISGMPCharge charge);
        /// <summary>Квитанции и Id запроса в одном ответе (Mono теряет ref long?).</summary>
        [OperationContract] QuittancesOnListIdentifireResult RequestQuittancesOnListIdentifire(long? questionId, List<string> payerIdentifiers, DateTime beginDate, long inspId, long personId);
        [OperationContract] int RequestServiceCatalog();
        /// <summary>
        /// inspId comes first here, then the optional personId.
        /// </summary>
        [OperationContract] long RsaRequestSmev3(long inspId, long? personId, string pguId, string vin, string grz);
        [OperationContract] void SendAnnotation(List<EPGUPhotocopy> files, string pguId);
        /// <summary>
        /// Annulment and quittance senders come with and without payment ids and return a nullable
        /// long.
        /// </summary>
        [OperationContract] long? SendAnnulmentQuittance(string chargeId, List<string> paymentIds, long inspId);
        [OperationContract] long? SendAnnulmentQuittanceWithoutPayment(string chargeId, long inspId);
        [OperationContract] void SendFns(string fileName, byte[] data, byte[] dataError, long inspId, bool isYear);
        /// <summary>
        /// MessageDTO carries PguId, a long StatusCode and Text.
        /// </summary>
        [OperationContract] long? SendMessageEPGUSmev3(MessageDTO message);
        [OperationContract] int SendOdopmData();
        [OperationContract] long? SendQuittance(string chargeId, List<string> paymentIds, long inspId);
        [OperationContract] long? SendQuittanceWithoutPayment(string chargeId, long inspId);
        [OperationContract] string SendRevisionToERP(long revisionId, long inspId, bool isCorrection);
        [OperationContract] long SendRosregisterQuery(RosregisterQueryParam param);
        [OperationContract] bool SendSMSStatusMessage(EPGUStatementStatusForSMSDTO dto);
        [OperationContract] string SendSms(string phone, string text);
        [OperationContract] int SendStatements(DateTime fromDate);
        /// <summary>
        /// statusCode is a long here, while SetStatusMQ and SetStatusAttractionMQ take an int
        /// statusCode plus an optional reasonCode.
        /// </summary>
        [OperationContract] string SetStatusEPGUSmev3(string pguId, string inspectorName, string comment, DateTime statusDate, long statusCode, int inspectorateCode);
        [OperationContract] void SetStatusMQ(string pguId, DateTime statusDate, int statusCode, string statusName, int? reasonCode, string note, long? inspId);
        [OperationContract] void SetStatusAttractionMQ(string pguId, DateTime statusDate, int statusCode, string statusName, int? reasonCode, string note, long? inspId);
        [OperationContract] byte[] SignEsiaMessage(byte[] message);
        [OperationContract] int Smev29Request(string url);
        /// <summary>
        /// isFinal is passed with the status alongside inspector name, post and inspectorate code.
        /// </summary>
        [OperationContract] void Smev29SendStatus(string url, string pguId, long statusCode, string note, string inspectorName, string inspectorPost, bool isFinal, int inspectorateCode);
        [OperationContract] int SmsRequestStatus();
        [OperationContract] void StatusRefreshChargeExternal(string pguId);
        /// <summary>
        /// Takes a code plus the redirect URI and returns a full Inspector entity.
        /// </summary>
        [OperationContract] Inspector SudirAuthorizeInspector(string code, string redirectUri);
        /// <summary>
        /// Returns the authorization URL as a string built for the given redirect URI.
        /// </summary>
        [OperationContract] string SudirGetAuthorizationUrl(string redirectUri);
    }
}
