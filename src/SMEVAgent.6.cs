/*
 * Passes calls through to a remote SMEV web service over WCF, one short-lived client per call.
 * Each method resolves the service address, builds a SMEVServiceClient, invokes one operation,
 * closes the client and returns the service's answer. The address comes from the current context
 * when that is set, and otherwise from a region option; the endpoint configuration name comes from
 * the _nameEndPoint field. The FNS and RSA requests also load the question record the service
 * stored, tag it with the current inspector and save it. The FSSP submission also records the sent
 * request and marks the related decision locally.
 */
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;
using System;
using System.Collections.Generic;
using IS.GTNExpert.DAL.Common.ConfigFile;
using IS.GTNExpert.DAL.NSI;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.DAL.AdministrativeViolation;
using System.ServiceModel;
using System.Configuration;
using IS.Core.Data;
using IS.GTNExpert.Core.Data.Consts.NSI;
using IS.GTNExpert.Core.Data.Consts.SMEV;
using IS.GTNExpert.Core.Data.View;
using IS.GTNExpert.Core.Data.FSSPService;
using IS.GTNExpert.Platform.Common;

namespace IS.GTNExpert.DAL.SMEV
{
    /// <summary>
    /// Сервис СМЭВ
    /// </summary>
    public partial class SMEVAgent
    {
        #region SMEV link

        /// <summary>
        /// Chosen once per instance from the OldAddress setting, and used as the WCF endpoint
        /// configuration name for every client this class builds, so the app config must define
        /// both names. Only the remote address is supplied at run time; binding and behaviours come
        /// from the named configuration.
        /// </summary>
        private string _nameEndPoint = (ExpertConfiguration.Setting.OldAddress == true) ? "BasicHttpBinding_ISMEVService" : "WSHttpBinding_ISMEVService";

        /// <summary>
        /// Fills the cached certificate date and service version in Current, but only while at
        /// least one of them is still null, so the service is queried on each call until both are
        /// known. If the service returns null or either value fails to parse, that value stays null
        /// and the next call asks again.
        /// </summary>
        public void GetInfo()
        {
            if (Current.CertDate == null || Current.VersionSMEVService == null)
            {
                // The unit of work is opened only so the region option holding the service address
                // can be read; nothing is saved through it.
                using (var uow = new UnitOfWork(false))
                {
                    // адрес сервиса смэв
                    string SMEVService_Address = "";
                    // A non-blank address already held in Current takes precedence over the region
                    // option, so a per-session override never touches the database. Every method
                    // below repeats this same rule.
                    if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                        SMEVService_Address = (new RegionOptionDAO(uow)).Get(RegionOptionConsts.SMEVAddress).ValueData; /*68*/
                    else
                        SMEVService_Address = Current.AddressSmevService;
                    SMEVServiceClient proxy = new SMEVServiceClient(_nameEndPoint, SMEVService_Address);
                    var info = proxy.GetGisGmpInfo();
                    if(info != null)
                    {
                        decimal m; m = 0;
                        // The version text uses a dot, and the dot is replaced with the current
                        // culture's decimal separator before parsing. Under a comma culture "2.1"
                        // becomes "2,1" and parses to 2.1m; under a dot culture it is left
                        // unchanged and parses the same way.
                        if (!string.IsNullOrWhiteSpace(info.ServiceVersion) && decimal.TryParse(info.ServiceVersion.Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator), out m))
                            Current.VersionSMEVService = m;
                        DateTime b;
                        // The certificate date is parsed with the ru-RU culture whatever the
                        // machine culture is, so the service's day-month order is read
                        // consistently.
                        if (DateTime.TryParse(info.CertDate, System.Globalization.CultureInfo.GetCultureInfo("ru-RU"), System.Globalization.DateTimeStyles.None, out b))
                            Current.CertDate = b;
                    }
                    proxy.Close();
                }   
            }
        }

        /// <summary>
        /// Sends the raw bytes to the service and returns the bytes the service sends back,
        /// unchanged by this code.
        /// </summary>
        public byte[] SignEsiaMessage(byte[] message)
        {
            using (var uow = new UnitOfWork(false))
            {
                // адрес сервиса смэв
                string SMEVService_Address = "";
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    SMEVService_Address = (new RegionOptionDAO(uow)).Get(RegionOptionConsts.SMEVAddress).ValueData; /*68*/
                else
                    SMEVService_Address = Current.AddressSmevService;
                SMEVServiceClient proxy = new SMEVServiceClient(_nameEndPoint, SMEVService_Address);
                var result = proxy.SignEsiaMessage(message);
                proxy.Close();
                return result;
            }
        }

        /// <summary>
        /// Asks the service to build the charge XML that is to be signed, picking the operation by
        /// the configured SMEV version. packageId is always assigned: null on the older path, and
        /// whatever the service returns on the SMEV3 path.
        /// </summary>
        public string GetXMLChargeQueryForSign(GISGMPCharge charge, out string packageId)
        {
            using (var uow = new UnitOfWork(false))
            {
                // адрес сервиса смэв
                string SMEVService_Address = "";
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    SMEVService_Address = (new RegionOptionDAO(uow)).Get(RegionOptionConsts.SMEVAddress).ValueData; /*68*/
                else
                    SMEVService_Address = Current.AddressSmevService;
                SMEVServiceClient proxy = new SMEVServiceClient(_nameEndPoint, SMEVService_Address);
                // The SMEVVersion region option is turned into a yes/no SMEV3 flag by the helper
                // with these fixed flag arguments, so changing the option switches which service
                // operation is called.
                bool isSmev3 = GISGMPHelper.CheckVersionGisGmpFromVersionSmev(new RegionOptionDAO(uow).Get(RegionOptionConsts.SMEVVersion).ValueData, false, true, false);
                string xml = string.Empty;
                packageId = null;
                if (!isSmev3)
                    xml = proxy.GetChargeMessageForAdd(charge);
                else
                    xml = proxy.GetChargeMessageForAddSmev3(out packageId, charge);
                proxy.Close();
                return xml;
            }
        }

        /// <summary>
        /// Returns true whenever the service call completes; any failure reaches the caller as an
        /// exception, never as false.
        /// </summary>
        public bool AddClientSignedChargeSmev3(string signedXml, GISGMPCharge charge)
        {
            using (var uow = new UnitOfWork(false))
            {
                // адрес сервиса смэв
                string SMEVService_Address = "";
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    SMEVService_Address = (new RegionOptionDAO(uow)).Get(RegionOptionConsts.SMEVAddress).ValueData; /*68*/
                else
                    SMEVService_Address = Current.AddressSmevService;
                SMEVServiceClient proxy = new SMEVServiceClient(_nameEndPoint, SMEVService_Address);
                proxy.AddClientSignedChargeSmev3(signedXml, charge);
                proxy.Close();
                return true;
            }
        }

        #endregion

        #region .: GetSMEVServiceClient :.

        /// <summary>
        /// Builds a client for the resolved address and hands ownership to the caller, who must
        /// Close it. The unit of work is disposed before the client is used, which is fine because
        /// it serves only the address lookup.
        /// </summary>
        public SMEVServiceClient GetSMEVServiceClient()
        {
            using (var uow = new UnitOfWork(false))
            {
                // адрес сервиса смэв
                string SMEVService_Address = "";
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    SMEVService_Address = (new RegionOptionDAO(uow)).Get(RegionOptionConsts.SMEVAddress).ValueData; /*68*/
                else
                    SMEVService_Address = Current.AddressSmevService;
                return new SMEVServiceClient(_nameEndPoint, SMEVService_Address);
            }
        }

        #endregion

        #region .: SmsRequestStatus :.

        /// <summary>
        /// This method and the SMS and ГЭПС senders below share one pattern: get a client, call the
        /// same-named service operation, close, and return its result. Any exception, including one
        /// from the address lookup, is rethrown as an ApplicationException with a Russian message
        /// and the original kept as the inner exception.
        /// </summary>
        public int SmsRequestStatus()
        {
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                int result = proxy.SmsRequestStatus();
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при запросе статусов смс.", ex);
            }
        }

        #endregion

        #region .: SendSms :.

        /// <summary>
        /// Phone and text go to the service as given; no format check happens here, and the
        /// returned string is whatever the service produces.
        /// </summary>
        public string SendSms(string phone, string text)
        {
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                var result = proxy.SendSms(phone, text);
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке смс.", ex);
            }
        }

        #endregion

        #region .: GEPSSendCheckupMessage :.

        /// <summary>
        /// The integer returned by the service is passed back unchanged; its meaning is defined by
        /// the service, not by this code.
        /// </summary>
        public int GEPSSendCheckupMessage(List<CarView> list)
        {
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                int result = proxy.GEPSSendCheckupMessage(list);
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке в ГЭПС сообщения о техосмотре.", ex);
            }
        }
        /// <summary>
        /// Differs from the method above only in the service operation it calls; the error message
        /// is the same, so the inner exception is what tells the two apart.
        /// </summary>
        public int GEPSSendCheckupMessageNotification1(List<CarView> list)
        {
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                int result = proxy.GEPSSendCheckupMessageNotification1(list);
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке в ГЭПС сообщения о техосмотре.", ex);
            }
        }
        /// <summary>
        /// Same as the first notification variant except for the operation called; the error text
        /// is again the shared technical-inspection message.
        /// </summary>
        public int GEPSSendCheckupMessageNotification2(List<CarView> list)
        {
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                int result = proxy.GEPSSendCheckupMessageNotification2(list);
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке в ГЭПС сообщения о техосмотре.", ex);
            }
        }

        #endregion

        /// <summary>
        /// Sends the list for the expired-inspection message; only the operation and the error text
        /// differ from the senders above.
        /// </summary>
        public int GEPSSendCheckupExpiredMessage(List<CarView> list)
        {
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                int result = proxy.GEPSSendCheckupExpiredMessage(list);
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке в ГЭПС сообщения о просроченном техосмотре.", ex);
            }
        }

        /// <summary>
        /// Takes certificate views rather than car views, but its error text is the
        /// technical-inspection message used above, so logs cannot tell the two apart by message
        /// alone.
        /// </summary>
        public int GEPSSendCertificateMessageNotification1(List<RegisterCertificateView> list)
        {
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                int result = proxy.GEPSSendCertificateMessageNotification1(list);
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке в ГЭПС сообщения о техосмотре.", ex);
            }
        }
        /// <summary>
        /// Second certificate notification; it follows the same pattern and reuses the same error
        /// text as the first.
        /// </summary>
        public int GEPSSendCertificateMessageNotification2(List<RegisterCertificateView> list)
        {
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                int result = proxy.GEPSSendCertificateMessageNotification2(list);
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке в ГЭПС сообщения о техосмотре.", ex);
            }
        }

        /// <summary>
        /// Certificate message sent ahead of expiry; the error text names certificate replacement.
        /// </summary>
        public int GEPSSendCertificateBeforeExpireMessage(List<RegisterCertificateView> list)
        {
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                int result = proxy.GEPSSendCertificateBeforeExpireMessage(list);
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке в ГЭПС сообщения о замене удостоверения.", ex);
            }
        }

        /// <summary>
        /// Certificate message for an already expired certificate; apart from the error text it is
        /// the same as the method above.
        /// </summary>
        public int GEPSSendCertificateExpiredMessage(List<RegisterCertificateView> list)
        {
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                int result = proxy.GEPSSendCertificateExpiredMessage(list);
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке в ГЭПС сообщения о просрочке удостоверения.", ex);
            }
        }

        /// <summary>
        /// Отправка в ГЭПС сообщения о наличии неоплаченных штрафов. GEPS0007
        /// </summary>
        /// <param name="list">список объектов УЗНО</param>
        /// <returns></returns>
        public int GEPSSendPenaltyNotPaidMessage(List<AdministrativeViolationViewForGeps> list)
        {
            // The whole list goes to the service in one call; how many records are handled is up
            // to the service, and this method only relays its integer result.
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                int result = proxy.GEPSSendPenaltyNotPaidMessage(list);
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке в ГЭПС сообщения о неоплаченных штрафах.", ex);
            }
        }
        /// <summary>
        /// Отправка в ГЭПС сообщения об оплате штрафа. GEPS0008
        /// </summary>
        /// <param name="list">список объектов УЗНО</param>
        /// <returns></returns>
        public int GEPSSendPenaltyPaidMessage(List<AdministrativeViolationViewForGeps> list)
        {
            // Mirrors the unpaid-fine sender, calling the paid-fine operation and using its own
            // error text.
            try
            {
                SMEVServiceClient proxy = GetSMEVServiceClient();
                int result = proxy.GEPSSendPenaltyPaidMessage(list);
                proxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке в ГЭПС сообщения об оплате штрафа.", ex);
            }
        }

        #region СМЭВ ФНС

        /// <summary>
        /// 7.1. Запрос информации о подразделениях Инспектората
        /// </summary>
        public SMEVQuestion FnsDivisionSendMessage(FnsDivisionRequestTypeEnum divisionRequestType, long? person_Id, long inspectorId, long inspectorateId, string pguId = null)
        {
            // If the version check fails, the question it produced is returned as is, and the
            // service is never called.
            try
            {
                var result = new SMEVQuestion();
                // Проверка версии сервиса
                if (!CheckServiceVersion(out result))
                    return result;

                SMEVServiceClient proxy = GetSMEVServiceClient();
                // The service records the request itself and returns only the id of the stored
                // SMEVQuestion row, which is read back below.
                long messageId = proxy.FnsDivisionSendMessage(divisionRequestType, person_Id, inspectorId, inspectorateId, pguId);
                proxy.Close();

                using (var uow = new UnitOfWork(false))
                {
                    // A missing row raises an exception, but that exception is caught by the
                    // handler below, so for a request with a pguId it also becomes an error
                    // question instead of propagating.
                    result = new SMEVQuestionDAO(uow).GetById(messageId);
                    if (result == null)
                        throw new ApplicationException(string.Format("Не найден запрос СМЭВ с Id: {0}", messageId));
                    // The inspector from the current context overrides whatever the service
                    // stored, and the change is saved without the usual checks.
                    result.Inspector_Id = Current.Inspector_Id;
                    uow.SaveChangesWithoutCheck();
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Callers without a pguId get an exception. Callers with a pguId get an unsaved
                // SMEVQuestion carrying the error text, so they must check ShortResultText rather
                // than rely on an exception.
                if (string.IsNullOrEmpty(pguId))
                    throw new ApplicationException("Ошибка на SMEVAgent при вызове запроса о подразделениях.", ex);

                return new SMEVQuestion()
                {
                    ShortResultText = "Ошибка",
                    ResultText = _errorMessage + ex.GetFullMessage(),
                    ResultXml = ex.GetFullMessage()
                };
            }
        }

        #endregion

        #region СМЭВ РСА

        /// <summary>
        /// 2.4.1.1. Запрос контрольной карты транспортного средства по VIN и/или ГРЗ
        /// </summary>
        public SMEVQuestion RsaSendMessage(long inspectorId, long? person_Id, string pguId, string vin, string grz)
        {
            // Follows the same steps as the FNS request: version check, send, load the stored
            // question by id, stamp the inspector, save.
            try
            {
                var result = new SMEVQuestion();
                // Проверка версии сервиса
                if (!CheckServiceVersion(out result))
                    return result;

                SMEVServiceClient proxy = GetSMEVServiceClient();
                // VIN and plate are passed through unchecked; either may be null, and the service
                // decides whether at least one is required.
                long messageId = proxy.RsaRequestSmev3(inspectorId, person_Id, pguId, vin, grz);
                proxy.Close();

                using (var uow = new UnitOfWork(false))
                {
                    result = new SMEVQuestionDAO(uow).GetById(messageId);
                    if (result == null)
                        throw new ApplicationException(string.Format("Не найден запрос СМЭВ с Id: {0}", messageId));
                    result.Inspector_Id = Current.Inspector_Id;
                    uow.SaveChangesWithoutCheck();
                    return result;
                }
            }
            catch (Exception ex)
            {
                // pguId is a required parameter here, but an empty value still selects the rethrow
                // path, exactly as in the FNS request.
                if (string.IsNullOrEmpty(pguId))
                    throw new ApplicationException("Ошибка на SMEVAgent при вызове запроса в РСА.", ex);

                return new SMEVQuestion()
                {
                    ShortResultText = "Ошибка",
                    ResultText = _errorMessage + ex.GetFullMessage(),
                    ResultXml = ex.GetFullMessage()
                };
            }
        }

        #endregion

        #region FSSP

        /// <summary>
        /// Reads three inspectorate options and refuses to send if any of them is blank, checking
        /// in the order BIK, bank name, account number; the first blank one throws with its own
        /// message. The service's string reply is returned unchanged.
        /// </summary>
        public string FsspRequest(long administrativeViolation_id)
        {
            using (var uow = new UnitOfWork(false))
            {
                var optionDao = new OptionDAO(uow);
                // The numeric option keys are used as given; the error messages are the only
                // indication of what each option holds.
                string fssp_ReceiverBik = optionDao.Get(Current.Inspectorate_Id, 4L).ValueData;
                if (string.IsNullOrWhiteSpace(fssp_ReceiverBik))
                    throw new ApplicationException("Заполните БИК в опциях!");

                var fssp_ReceiverBankName = optionDao.Get(Current.Inspectorate_Id, 30L).ValueData;
                if (string.IsNullOrWhiteSpace(fssp_ReceiverBankName))
                    throw new ApplicationException("Заполните наименование банка в опциях!");

                var fssp_ReceiverBankNumber = optionDao.Get(Current.Inspectorate_Id, 16L).ValueData;
                if (string.IsNullOrWhiteSpace(fssp_ReceiverBankNumber))
                    throw new ApplicationException("Заполните номер счет в опциях!");

                //адрес сервиса смэв
                string SMEVService_Address = "";
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    SMEVService_Address = (new RegionOptionDAO(uow)).Get(RegionOptionConsts.SMEVAddress).ValueData; /*68*/
                else
                    SMEVService_Address = Current.AddressSmevService;

                SMEVServiceClient proxy = new SMEVServiceClient(_nameEndPoint, SMEVService_Address);
                // The bank name comes before the BIK in this call even though the BIK is read
                // first, so the argument order must follow the service contract, not the order of
                // the reads.
                var result = proxy.FSSPRequest(
                    administrativeViolation_id, Current.Inspector_Id, fssp_ReceiverBankName, fssp_ReceiverBik, fssp_ReceiverBankNumber);
                proxy.Close();
                return result;
            }
        }

        /// <summary>
        /// Passes the request id, the current inspector, two empty strings and the type to the
        /// cancel operation, and returns the service's reply unchanged.
        /// </summary>
        public string FsspRequestCancel(long FSSPRequestService_Id, int type)
        {
            using (var uow = new UnitOfWork(false))
            {
                var fsspDao = new FSSPRequestServiceDAO(uow);
                var administrationViodecDao = new AdministrationViolationDecisionDAO(uow);

                //адрес сервиса смэв
                string SMEVService_Address = "";
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    SMEVService_Address = (new RegionOptionDAO(uow)).Get(RegionOptionConsts.SMEVAddress).ValueData; /*68*/
                else
                    SMEVService_Address = Current.AddressSmevService;

                SMEVServiceClient proxy = new SMEVServiceClient(_nameEndPoint, SMEVService_Address);
                var result = proxy.FSSPRequestCancel( 
                    FSSPRequestService_Id, Current.Inspector_Id, 
                    string.Empty  , string.Empty, type);
                proxy.Close();
                return result;
            }
        }

        /// <summary>
        /// Sends an enforcement document to FSSP and records it locally. Steps: validate, build a
        /// signed archive from the query, take the external key from the parsed query, send, then
        /// store the request and mark the decision. The remote send happens before anything is
        /// saved, so an error in SaveChanges leaves the document sent with no local record of it.
        /// </summary>
        public long FsspRequestMain(string query, FSSPRequestService model, long administrativeViolation_Id, long inspector_Id
            , long administrativeViolationDecision_Id, string fssp_receiverdepartment)
        {
            // Runs before any database or service work, so a missing code fails fast with a plain
            // Exception instead of an ApplicationException.
            if (string.IsNullOrWhiteSpace(model.CodeFssp))
                throw new Exception("Не выбран код ФССП получаетля!");

            using (var uow = new UnitOfWork(false))
            {
                // Captured once at the start and used as the decision's transfer date, so it can
                // be a little earlier than the SendDate set after the service replies.
                DateTime nowDateTime = DateTime.Now;

                //адрес сервиса смэв
                string SMEVService_Address = "";
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    SMEVService_Address = (new RegionOptionDAO(uow)).Get(RegionOptionConsts.SMEVAddress).ValueData; /*68*/
                else
                    SMEVService_Address = Current.AddressSmevService;

                SMEVServiceClient proxy = new SMEVServiceClient(_nameEndPoint, SMEVService_Address);

                // создаем имя архива
                var uid = Guid.NewGuid();
                // A fresh GUID keeps archive names unique per call, for example "piev_" followed
                // by 36 GUID characters; the ".xml" variant is the name given to the service when
                // it builds the archive.
                string archiveName = "piev_" + uid.ToString();
                
                // формат архива
                string archiveFormat = archiveName + ".xml";

                var My = new AdministrativeViolationDAO(uow);
                var Mdao = new FSSPRequestServiceDAO(uow);

                // The method continues only when this DAO check returns true; otherwise it throws
                // and nothing is sent.
                if (!Mdao.IsIssueSendedFSSP(administrativeViolation_Id))
                    throw new ApplicationException("По данному постановлению уже отправлено ИД в ФССП!\nДля повторной отправки необходимо отправить заявку об отзыве исполнительного документа в ФССП");

                var administrativeViolation = My.GetById(administrativeViolation_Id);

                var fileNumber = model.DocumentNumber;
                var fileTypeCode = model.CodeFssp;
                // The copies count is always sent as an empty string.
                var fileCopiesCount = "";

                // The service receives the query text and the file name and returns the archive
                // bytes, which are then sent as is.
                byte[] archive = proxy.GetSingZip(query, archiveFormat);

                var parsedRequest = new FSSPRequestService();
                // The query is parsed by the format chosen for the current region only to get the
                // external key, which overwrites the key on the caller's model.
                FSSPMainBodyFormatFactory.GetFSSPFormatRequestID(Current.RegionCode).GetFsspRequestServiceFromStringQuery(query, ref parsedRequest);
                model.ExternalKey = parsedRequest.ExternalKey;
                
                // "ИД" is a fixed document kind. The result is the service's message id, which is
                // stored on the model instead of being returned.
                var result = proxy.FSSPRequestMain(archive, archiveName, "ИД", fileNumber, fileTypeCode,
                    fssp_receiverdepartment, fileCopiesCount, model.ExternalKey, inspector_Id);
                proxy.Close();

                // The model is updated after the send succeeds, so a failed send leaves it without
                // status, message id or send date.
                model.StatusType = FSSPRequestServiceConsts.SendToFssp;
                model.MessageId = result;
                model.SendDate = DateTime.Now;
                model.AdministrativeViolationDecision_Id = administrativeViolationDecision_Id;
                
                // The model is added to the current unit of work and its Inspector is set from the
                // id that was passed in, not from the current context.
                Mdao.Add(model).Inspector = new InspectorDAO(uow).GetById(inspector_Id);

                var punishmentTypes = new PunishmentTypeDAO(uow).GetAll();
                var administrativeViolation1 = new AdministrativeViolationDAO(uow).GetById(administrativeViolation_Id);

                // The violation is loaded again, and the decision is marked only when one is
                // linked; otherwise only the request record is saved.
                if (administrativeViolation1.AdministrationViolationDecision != null)
                {                    
                    administrativeViolation1.AdministrationViolationDecision.IsMovedToFSSP = true;
                    administrativeViolation1.AdministrationViolationDecision.FSSPTransferDate = nowDateTime;
                }
                // Unlike the FNS and RSA paths, this save runs the normal checks, so a validation
                // failure here throws after the document has already been sent.
                uow.SaveChanges();

                // Always returns 0; callers that need the service message id must read it from
                // model.MessageId.
                return 0;
            }
        }

        #endregion
    }
}
