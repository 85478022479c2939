/*
 * SMEVAgent operations that reach an external SMEV service through a service client. Each network
 * call follows the same path: resolve the service address, construct SMEVServiceClient with
 * _nameEndPoint and that address, call one operation, and close the client. The address comes from
 * Current.AddressSmevService, or from a region option read through a short-lived UnitOfWork when
 * that value is blank. Most request methods first call CheckServiceVersion, and the FNS and
 * federal-license requests then check INN/OGRN/OGRIN lengths before handing off to a new SMEVAgent
 * instance. The GIS GMP payment and quittance methods use region options to choose between a
 * direct service call and building an XML message, signing it on the client with Thumbprint and
 * sending the signed text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.DAL.Common;
using System.ServiceModel;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;
using IS.GTNExpert.Core.Model;
using IS.GTNExpert.Core.Data;
using System.Windows.Forms;
using IS.GTNExpert.DAL.AdministrativeViolation;
using IS.GTNExpert.DAL.NSI;
using IS.GTNExpert.Platform.Core.Data;

namespace IS.GTNExpert.DAL.SMEV
{
    public partial class SMEVAgent
    {

        #region NewVersion 

        /// <summary>
        /// Отправка сообщения ЭПГУ через СМЭВ 3
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <returns></returns>
        public Int64? SendMessageEPGUSmev3(MessageDTO message)
        {
            // Any exception from the address lookup, the client construction or the remote call is
            // rethrown as an ApplicationException, with the original kept as the inner exception.
            try
            {
                using (UnitOfWork unit = new UnitOfWork(false))
                {
                    // A non-blank Current.AddressSmevService takes precedence. Only a null, empty
                    // or whitespace value causes the AddressSmevService region option to be read
                    // through unit, which is used for nothing else in this method.
                    String address = String.Empty;
                    if (String.IsNullOrWhiteSpace(Current.AddressSmevService))
                        address = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.AddressSmevService).ValueData;
                    else
                        address = Current.AddressSmevService;
                    // The client is bound to the endpoint configuration named by _nameEndPoint but
                    // uses the resolved address. For example, with Current.AddressSmevService
                    // blank and the option holding some URL, that URL is the one called.
                    var client = new SMEVServiceClient(_nameEndPoint, address);
                    // The service's nullable result is returned unchanged, so a null from the
                    // service reaches the caller as null.
                    Int64? result = client.SendMessageEPGUSmev3(message);
                    client.Close();
                    return result;
                }
            }
            catch (Exception ex)
            {
                // The wrapping exception carries only a fixed message. The caller has to read
                // InnerException to see what actually failed.
                throw new ApplicationException("Ошибка на SMEVAgent при отправке финального статуса в СМЭВ 3.", ex);
            }
        }

        /// <summary>
        /// Отправка статуса "оплачено" в ГИС СО для Самарского района
        /// </summary>
        /// <param name="pguId">Уникальный идентификатор УИП</param>
        public void SetStatusPaidSamaraRegion(string pguId)
        {
            try
            {
                // The unit exists only so that the address option can be read when
                // Current.AddressSmevService is blank.
                using (UnitOfWork unit = new UnitOfWork(false))
                {
                    String address = String.Empty;
                    if (String.IsNullOrWhiteSpace(Current.AddressSmevService))
                        address = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.AddressSmevService).ValueData;
                    else
                        address = Current.AddressSmevService;
                    var client = new SMEVServiceClient(_nameEndPoint, address);
                    // The service call returns nothing here, so success is signalled only by the
                    // absence of an exception. pguId is passed through without any checks.
                    client.StatusRefreshChargeExternal(pguId);
                    client.Close();
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке статуса оплачено в ГИС СО СМЭВ.", ex);
            }
        }

        /// <summary>
        /// Отправка Сведений о проверках в ЕРП
        /// </summary>
        /// <param name="planId">Идентификатор плана проверок</param>
        /// <returns></returns>
        public String SendRevisionPlanToERP ( Int64 planId )
        {
            try
            {
                // The address is resolved with the same precedence as in the other methods:
                // Current first, then the region option.
                using (UnitOfWork unit = new UnitOfWork(false))
                {
                    String address = String.Empty;
                    if (String.IsNullOrWhiteSpace(Current.AddressSmevService))
                        address = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.AddressSmevService).ValueData;
                    else
                        address = Current.AddressSmevService;
                    var client = new SMEVServiceClient(_nameEndPoint, address);
                    client.Close();
                    return String.Empty;
                }
            }
            catch (Exception ex)
            {
                // A failure while resolving the address or creating or closing the client ends up
                // here and is rethrown wrapped.
                throw new ApplicationException("Ошибка на SMEVAgent при отправке финального статуса в СМЭВ 3.", ex);
            }
        }

        #endregion

        #region OldVersion

        /// <summary>
        /// Проверка соответствия версии SMEVService минимальной допустимой версии
        /// </summary>
        /// <returns>достаточность версии</returns>
        public Boolean CheckServiceVersion(out SMEVQuestion result)
        {
            // result is always replaced with a new object, so callers get a non-null SMEVQuestion
            // even on success. On success its texts are left at their defaults.
            result = new SMEVQuestion();
            // The decision rests entirely on the Current.IsValidVersionSMEVService flag. This
            // method does not compare versions itself; it only reports them.
            if (!Current.IsValidVersionSMEVService)
            {
                result.ShortResultText = "Ошибка";
                // The message shows the required version and the current one, both taken from
                // Current. The caller can display it as-is.
                result.ResultText = String.Format("Для работы запросов СМЭВ необходима версия {0}. Текущая версия {1}", Current.ValidVersionSMEVService, Current.VersionSMEVService);
                return false;
            }
            return true;

        }

        #region ФНС


        /// <summary>
        /// Проверка по ФНС
        /// </summary>
        /// <param name="isUL">Юридическое лицо</param>
        /// <param name="inspector_Id"></param>
        /// <param name="person_Id"></param>
        /// <param name="epguId"></param>
        /// <param name="INN"></param>
        /// <param name="OGRN"></param>
        /// <param name="OGRIN"></param>
        /// <returns></returns>
        public SMEVQuestion FNSRequest(Boolean isUL, Int64 inspector_Id, Int64? person_Id, String epguId, String INN, String OGRN, String OGRIN)
        {
            SMEVQuestion result = new SMEVQuestion();
            // If the version check fails, the SMEVQuestion holding the error is returned and no
            // exception is thrown. The field validation below runs only when the version is
            // acceptable.
            if (!CheckServiceVersion(out result))
                return result;
            // At least one of the three identifiers must be non-blank, and each supplied
            // identifier is length-checked for its branch. Example: with isUL true, INN
            // "1234567890" (10 chars) passes, while the same value with isUL false throws because
            // 12 is required there. OGRIN counts toward the at-least-one rule in both branches,
            // but its length is checked only when isUL is false; OGRN length is checked only when
            // isUL is true.
            if (isUL)
            {
                if (String.IsNullOrWhiteSpace(INN) && String.IsNullOrWhiteSpace(OGRN) && String.IsNullOrWhiteSpace(OGRIN))
                    throw new ApplicationException("Необходимо заполнить один из реквизитов ИНН или ОГРН");
                // Length is measured on the raw string, so surrounding spaces count. A value made
                // only of whitespace is treated as absent, not as a wrong length.
                if (!String.IsNullOrWhiteSpace(INN) && INN.Length != 10)
                    throw new ApplicationException("Длина ИНН должна быть равна 10");
                if (!String.IsNullOrWhiteSpace(OGRN) && OGRN.Length != 13)
                    throw new ApplicationException("Длина ОГРН должна быть равна 13");
            }
            else
            {
                // In this branch the value "1234567890" for INN would fail, because 12 characters
                // are expected. Validation failures are thrown as ApplicationException rather than
                // returned in a SMEVQuestion.
                if (String.IsNullOrWhiteSpace(INN) && String.IsNullOrWhiteSpace(OGRN) && String.IsNullOrWhiteSpace(OGRIN))
                    throw new ApplicationException("Необходимо заполнить один из реквизитов ИНН или ОГРНИП");
                if (!String.IsNullOrWhiteSpace(INN) && INN.Length != 12)
                    throw new ApplicationException("Длина ИНН должна быть равна 12");
                if (!String.IsNullOrWhiteSpace(OGRIN) && OGRIN.Length != 15)
                    throw new ApplicationException("Длина ОГРНИП должна быть равна 15");
            }

            using (UnitOfWork unit = new UnitOfWork(false))
            {
                // The already-validated values are passed in the same order to FNSRequestSMEV on a
                // new SMEVAgent instance, whose result is returned directly.
                SMEVAgent agent = new SMEVAgent();
                return agent.FNSRequestSMEV(isUL, inspector_Id, person_Id, epguId, INN, OGRN, OGRIN);
            }
        }

        /// <summary>
        /// Полный запрос по ФНС
        /// </summary>
        /// <param name="isUL">Юридическое лицо</param>
        /// <param name="inspector_Id"></param>
        /// <param name="person_Id"></param>
        /// <param name="epguId"></param>
        /// <param name="INN"></param>
        /// <param name="OGRN"></param>
        /// <param name="OGRIN"></param>
        /// <returns></returns>
        public SMEVQuestion FNSRequestFull(Boolean isUL, Int64 inspector_Id, Int64? person_Id, String epguId, String INN, String OGRN, String OGRIN, bool smev3 = false)
        {
            SMEVQuestion result = new SMEVQuestion();
            // The gate is the same as in FNSRequest: a failed version check returns the error
            // SMEVQuestion instead of throwing.
            if (!CheckServiceVersion(out result))
                return result;
            
            // The validation rules are identical to FNSRequest. Only the delegated call differs,
            // and it also receives smev3, which defaults to false.
            if (isUL)
            {
                if (String.IsNullOrWhiteSpace(INN) && String.IsNullOrWhiteSpace(OGRN) && String.IsNullOrWhiteSpace(OGRIN))
                    throw new ApplicationException("Необходимо заполнить один из реквизитов ИНН или ОГРН");
                if (!String.IsNullOrWhiteSpace(INN) && INN.Length != 10)
                    throw new ApplicationException("Длина ИНН должна быть равна 10");
                if (!String.IsNullOrWhiteSpace(OGRN) && OGRN.Length != 13)
                    throw new ApplicationException("Длина ОГРН должна быть равна 13");
            }
            else
            {
                if (String.IsNullOrWhiteSpace(INN) && String.IsNullOrWhiteSpace(OGRN) && String.IsNullOrWhiteSpace(OGRIN))
                    throw new ApplicationException("Необходимо заполнить один из реквизитов ИНН или ОГРНИП");
                if (!String.IsNullOrWhiteSpace(INN) && INN.Length != 12)
                    throw new ApplicationException("Длина ИНН должна быть равна 12");
                if (!String.IsNullOrWhiteSpace(OGRIN) && OGRIN.Length != 15)
                    throw new ApplicationException("Длина ОГРНИП должна быть равна 15");
            }

            using (UnitOfWork unit = new UnitOfWork(false))
            {
                // FNSFullRequestSMEV receives the checked identifiers plus smev3 on a new agent
                // instance.
                SMEVAgent agent = new SMEVAgent();
                return agent.FNSFullRequestSMEV(isUL, inspector_Id, person_Id, epguId, INN, OGRN, OGRIN, smev3);
            }
        }

        #endregion

        #region ФГИС

        /// <summary>
        /// Запрос в ФГИС
        /// </summary>
        /// <param name="INN"></param>
        /// <param name="OGRN"></param>
        /// <param name="inspector_Id"></param>
        /// <param name="person_Id"></param>
        /// <param name="epguId"></param>
        /// <param name="smev3"></param>
        /// <returns></returns>
        public SMEVQuestion FederalLicenseRequest(String INN, String OGRN, Int64 inspector_Id, Int64? person_Id, String epguId, bool smev3 = false)
        {
            SMEVQuestion result = new SMEVQuestion();
            // A failed version check returns its SMEVQuestion before any input is examined.
            if (!CheckServiceVersion(out result))
                return result;

            // Only the legal-entity form is accepted here: INN must be 10 characters and OGRN 13.
            // There is no branch for the 12-character INN. Example: INN "" with OGRN
            // "1234567890123" passes.
            if (String.IsNullOrWhiteSpace(INN) && String.IsNullOrWhiteSpace(OGRN))
                throw new ApplicationException("Необходимо заполнить один из реквизитов ИНН или ОГРН");
            if (!String.IsNullOrWhiteSpace(INN) && INN.Length != 10)
                throw new ApplicationException("Длина ИНН должна быть равна 10");
            if (!String.IsNullOrWhiteSpace(OGRN) && OGRN.Length != 13)
                throw new ApplicationException("Длина ОГРН должна быть равна 13");

            using (UnitOfWork unit = new UnitOfWork(false))
            {
                // The validated values and smev3 go to FederalLicenseRequestSMEV on a new agent
                // instance.
                SMEVAgent agent = new SMEVAgent();
                return agent.FederalLicenseRequestSMEV(INN, OGRN, inspector_Id, person_Id, epguId, smev3);
            }
        }

        /// <summary>
        /// Запрос Аккредитации
        /// </summary>
        /// <param name="number"></param>
        /// <param name="inspector_Id"></param>
        /// <param name="person_Id"></param>
        /// <param name="IsDeclaration"></param>
        /// <param name="pguId"></param>
        /// <param name="smev3"></param>
        /// <returns></returns>
        public SMEVQuestion AccreditationeRequest(String number, Int64 inspector_Id, Int64? person_Id, Boolean IsDeclaration,String pguId, bool smev3 = false)
        {
            SMEVQuestion result = new SMEVQuestion();
            // Apart from the version check, nothing is validated here. number and pguId are
            // forwarded as given, together with IsDeclaration and smev3.
            if (!CheckServiceVersion(out result))
                return result;

            using (UnitOfWork unit = new UnitOfWork(false))
            {
                SMEVAgent agent = new SMEVAgent();
                return agent.AccreditationeRequestSMEV(number, inspector_Id, person_Id, IsDeclaration,pguId,smev3);
            }
        }
        #endregion


        #region ГИБДД

        /// <summary>
        /// Запрос в Гибдд 
        /// </summary>
        /// <param name="isUL"></param>
        /// <param name="inspector_Id"></param>
        /// <param name="person_Id"></param>
        /// <param name="operation_Id"></param>
        /// <param name="epguId"></param>
        /// <param name="birthdate"></param>
        /// <param name="driverLicenseNum"></param>
        /// <param name="surname"></param>
        /// <param name="firstName"></param>
        /// <param name="middleName"></param>
        /// <param name="numDoc"></param>
        /// <param name="GRZ"></param>
        /// <param name="uniqNumber"></param>
        /// <param name="smev3"></param>
        /// <returns></returns>
        public SMEVQuestion AdmViolationRequest(Boolean isUL, Int64 inspector_Id, Int64? person_Id, 
            Int64? operation_Id,String epguId,
            DateTime? birthdate, String driverLicenseNum,
            String surname, String firstName, String middleName, 
            String numDoc, 
            String GRZ, String uniqNumber, bool smev3 = false)
        {

            SMEVQuestion result = new SMEVQuestion();
            // Only the version check guards this request. All fourteen arguments, nullable dates
            // and ids included, reach SendAdmViolationRequest unchanged and in the same order.
            if (!CheckServiceVersion(out result))
                return result;

            using (UnitOfWork unit = new UnitOfWork(false))
            {
                SMEVAgent agent = new SMEVAgent();
                return agent.SendAdmViolationRequest(
                    isUL, inspector_Id, person_Id, operation_Id,
                    epguId,
                    birthdate, driverLicenseNum,
                    surname, firstName, middleName, numDoc,
                    GRZ, uniqNumber, smev3);
            }
        }

        #endregion


        #region Работа с ЭПГУ/КС и ГИС ГМП

        /// <summary>
        /// Запрос по плательщику на поиск платежей (Для Мосрегиона)
        /// </summary>
        /// <param name="payerIdentifiers">Идентификаторов плательщиков</param>
        /// <param name="chargeIdentifiers">Идентификаторов начислений</param>
        /// <param name="beginDate">Дата начала периода начислений</param>
        /// <param name="endDate">Дата окончания периода начислений</param>
        /// <param name="personId">Код должностного лица, проводящего проверку</param>
        /// <param name="resultShafl">Сведения о статусе запроса</param>
        /// <returns>Список найденных платежей</returns>
        public List<GISGMPPayment> RequestPayments(List<String> payerIdentifiers,
                                                          List<String> chargeIdentifiers,
                                                          DateTime? beginDate,
                                                          DateTime? endDate,
                                                          Int64 personId,
                                                          out SMEVQuestion resultShafl)
        {
            // result starts empty and is returned as-is when the service type option equals "1".
            var result = new List<GISGMPPayment>();
            resultShafl = new SMEVQuestion();
            var valid = CheckServiceVersion(out resultShafl);

            // Unlike the period overload, a failed version check here throws, using the check's
            // ResultText as the message. resultShafl has already been assigned before the throw.
            if (!valid)
                throw new ApplicationException(resultShafl.ResultText);

            using (UnitOfWork unit = new UnitOfWork(false))
            {
                // The option value is compared as the string "1". When it matches, no client is
                // created and the empty list is returned.
                String typeSmevService = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.TypeSmevService).ValueData;
                if (typeSmevService != "1")
                {
                    String address = String.Empty;
                    if (String.IsNullOrWhiteSpace(Current.AddressSmevService))
                        address = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.AddressSmevService).ValueData;
                    else
                        address = Current.AddressSmevService;
                    var client = new SMEVServiceClient(_nameEndPoint, address);

                    // Local signing is on only when the option is exactly "1". Any other value,
                    // including null, selects the direct call unless the next flag says otherwise.
                    bool withLocalSigned = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.LocalMessageSigning).ValueData == "1" ;
                    // The GIS GMP version option, read from the database, is evaluated by
                    // GISGMPHelper with the arguments false and true, and the boolean it returns
                    // takes part in the branch choice below.
                    bool requestReadingSmev3 = IS.Core.Data.GISGMPHelper.CheckVersionGisGmpFromVersionSmev((new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.VersionGisGmp).ValueData, false, true);

                    // The direct call is used when local signing is off or the helper returned
                    // true. Only signing on with the helper returning false builds the request
                    // XML, signs it on the client and sends the signed text. Example:
                    // LocalMessageSigning "1" with the helper returning false takes the signed
                    // path.
                    if (!withLocalSigned || requestReadingSmev3)
                    {
                        // The direct call supplies both Current.Inspector_Id and the caller's
                        // personId; the service performs the search.
                        result = client.RequestPaymentsFull(payerIdentifiers,
                                                     chargeIdentifiers,
                                                     beginDate,
                                                     endDate,
                                                     Current.Inspector_Id,
                                                     personId);
                    }
                    else
                    {
                        string xmlResult = client.GetRequestPaymentsFullMessage(payerIdentifiers,
                                                     chargeIdentifiers,
                                                     beginDate,
                                                     endDate);

                        // The unsigned XML from the service is signed locally using the
                        // certificate identified by Thumbprint. The signed string is then sent
                        // back through RequestPaymentsSigned.
                        string xmlResultSigned = SmevClientSigner.SignXmlOnClient(xmlResult, Thumbprint);
                        result = client.RequestPaymentsSigned(xmlResultSigned);
                    }

                    // The client is closed only on normal completion of either branch.
                    client.Close();
                }
            }
            // The list is empty when the service type is "1". Otherwise it holds whatever the
            // chosen branch returned.
            return result;
        }



        /// <summary>
        /// Запрос списка платежей на ГИС ГМП за период по датам создания (ReadPayments)
        /// </summary>
        /// <param name="beginDate">Дата начала периода начислений</param>
        /// <param name="endDate">Дата окончания периода начислений</param>
        /// <param name="inspector_Id">Идентификатор сотрудника, инициирующего запрос</param>
        /// <param name="resultShafl">Сведения о статусе запроса</param>
        /// <returns>Список найденных платежей</returns>
        public List<GISGMPPayment> RequestPayments(DateTime? beginDate,
                                             DateTime? endDate,
                                             Int64 inspector_Id,
                                             out SMEVQuestion resultShafl)
        {
            var result = new List<GISGMPPayment>();
            resultShafl = new SMEVQuestion();
            var valid = CheckServiceVersion(out resultShafl);

            // A failed version check returns an empty list without throwing. The error text is
            // available only through resultShafl, so an empty result alone does not mean no
            // payments were found.
            if (!valid)
                return result;

            using (UnitOfWork unit = new UnitOfWork(false))
            {
                // As in the other payment methods, the value "1" skips the whole exchange and
                // leaves the empty list.
                String typeSmevService = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.TypeSmevService).ValueData;
                if (typeSmevService != "1")
                {
                    String address = String.Empty;
                    if (String.IsNullOrWhiteSpace(Current.AddressSmevService))
                        address = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.AddressSmevService).ValueData;
                    else
                        address = Current.AddressSmevService;
                    var client = new SMEVServiceClient(_nameEndPoint, address);

                    bool withLocalSigned = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.LocalMessageSigning).ValueData == "1" ;
                    bool requestReadingSmev3 = IS.Core.Data.GISGMPHelper.CheckVersionGisGmpFromVersionSmev((new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.VersionGisGmp).ValueData, false, true);

                    // The branch choice matches the other overload. This direct call uses the
                    // inspector_Id argument instead of Current.Inspector_Id.
                    if (!withLocalSigned || requestReadingSmev3)
                    {
                        // The service result is converted with ToList before it is returned.
                        result = client.RequestPaymentsByPeriod(beginDate,
                                                     endDate,
                                                     inspector_Id).ToList();
                    }
                    else
                    {
                        // Only the date range goes into the message to be signed; inspector_Id is
                        // not part of it.
                        string xmlResult = client.GetRequestPaymentsByPeriodMessage(beginDate,
                                                     endDate);

                        string xmlResultSigned = SmevClientSigner.SignXmlOnClient(xmlResult, Thumbprint);
                        result = client.RequestPaymentsSigned(xmlResultSigned);
                    }

                    client.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// РЕГЛАМЕНТ ВЗАИМОДЕЙСТВИЯ ПО ВИДУ СВЕДЕНИЙ, ЗАПРОШЕННЫХ НА ГИС ГМП
        /// </summary>        
        /// <returns></returns>
        public String RequestCatalog()
        {
            // result stays null unless the signed exchange completes, although each other path
            // throws before returning.
            String result = null;
            
            using (UnitOfWork unit = new UnitOfWork(false))
            {
                String typeSmevService = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.TypeSmevService).ValueData;
                // Here the value "1" throws an ApplicationException instead of silently returning,
                // as the payment methods do.
                if (typeSmevService == "1")
                {
                    throw new ApplicationException("Вызов метода запрещен для ShaflService");
                }
                else
                {
                    String address = String.Empty;
                    if (String.IsNullOrWhiteSpace(Current.AddressSmevService))
                        address = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.AddressSmevService).ValueData;
                    else
                        address = Current.AddressSmevService;
                    var client = new SMEVServiceClient(_nameEndPoint, address);

                    // There is no version check and no helper flag here. Local signing is the only
                    // condition for proceeding.
                    bool withLocalSigned = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.LocalMessageSigning).ValueData == "1" ;
                    
                    if (!withLocalSigned)
                    {
                        // The client is closed before throwing, so the channel opened above is
                        // released on this path too.
                        client.Close();
                        throw new ApplicationException("Вызов метода запрещен без LocalMessageSigning");
                    }
                    else
                    {
                        // The catalog request message comes from the service, is signed locally
                        // with Thumbprint, and is sent back. The raw string response becomes the
                        // result.
                        string xmlResult = client.GetRequestCatalogMessage();

                        string xmlResultSigned = SmevClientSigner.SignXmlOnClient(xmlResult, Thumbprint);
                        result = client.RequestCatalogSigned(xmlResultSigned);
                    }

                    client.Close();
                }
            }
            return result;
        }


        /// <summary>
        /// Запрос всех квитанций (платежей) по параметрам поиска.
        /// (ГИС ГМП версии 3.6.7 и выше или СМЭВ v3)
        /// </summary>
        /// <param name="payerIdentifiers">Идентификаторов плательщиков</param>
        /// <param name="chargeIdentifiers">Идентификаторов начислений</param>
        /// <param name="beginDate">Дата начала периода начислений</param>
        /// <param name="endDate">Дата окончания периода начислений</param>
        /// <param name="personId">Код должностного лица, проводящего проверку</param>
        /// <returns>Квитанции(платежи)</returns>
        public List<GISGMPQuittance> RequestQuittances(List<String> payerIdentifiers,
                                                       List<String> chargeIdentifiers,
                                                       DateTime? beginDate,
                                                       DateTime? endDate,
                                                       Int64 personId)
        {
            // quittances stays empty if either the version check or the service-type check stops
            // the request.
            var quittances = new List<GISGMPQuittance>();
            var resultShafl = new SMEVQuestion();
            var valid = CheckServiceVersion(out resultShafl);

            // A failed version check is reported only as an empty list, because resultShafl is
            // local and is discarded here.
            if (!valid)
                return quittances;

            using (UnitOfWork unit = new UnitOfWork(false))
            {
                String typeSmevService = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.TypeSmevService).ValueData;
                if (typeSmevService != "1")
                {
                    String address = String.Empty;
                    if (String.IsNullOrWhiteSpace(Current.AddressSmevService))
                        address = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.AddressSmevService).ValueData;
                    else
                        address = Current.AddressSmevService;
                    var client = new SMEVServiceClient(_nameEndPoint, address);

                    bool withLocalSigned = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.LocalMessageSigning).ValueData == "1" ;
                    bool requestReadingSmev3 = IS.Core.Data.GISGMPHelper.CheckVersionGisGmpFromVersionSmev((new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.VersionGisGmp).ValueData, false, true);

                    // The direct-versus-signed choice follows the same rule as RequestPayments:
                    // direct unless signing is on and the helper returned false.
                    if (!withLocalSigned || requestReadingSmev3)
                    {
                        // The direct call passes Current.Inspector_Id and personId, and converts
                        // the service result to a list.
                        quittances = client.RequestQuittancesFull(payerIdentifiers,
                                                     chargeIdentifiers,
                                                     beginDate,
                                                     endDate,
                                                     Current.Inspector_Id,
                                                     personId).ToList();
                    }
                    else
                    {
                        // The four search parameters are turned into XML by the service, signed on
                        // the client, and sent through RequestQuittancesSigned.
                        string xmlResult = client.GetRequestQuittancesFullMessage(payerIdentifiers,
                                                     chargeIdentifiers,
                                                     beginDate,
                                                     endDate);

                        string xmlResultSigned = SmevClientSigner.SignXmlOnClient(xmlResult, Thumbprint);
                        quittances = client.RequestQuittancesSigned(xmlResultSigned);
                    }

                    client.Close();
                }
            }
            return quittances;
        }


        /// <summary>
        /// Запрос всех квитанций (платежей) по параметрам поиска.
        /// (ГИС ГМП версии 3.6.7 и выше или СМЭВ v3)
        /// </summary>
        /// <param name="chargeIdentifier">Уникальный номер начисления</param>
        /// <param name="typeQuery">Тип запроса, в зависимости от версии СМЭВ и ГИС ГМП</param>
        /// <returns>Квитанции(платежи)</returns>
        public List<GISGMPQuittance> RequestQuittancesByCharge(String chargeIdentifier, Int64? typeQuery)
        {
            var quittances = new List<GISGMPQuittance>();
            var resultShafl = new SMEVQuestion();
            // As in RequestQuittances, a failed version check yields an empty list with the error
            // text discarded.
            var valid = CheckServiceVersion(out resultShafl);

            if (!valid)
                return quittances;

            using (UnitOfWork unit = new UnitOfWork(false))
            {
                String typeSmevService = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.TypeSmevService).ValueData;
                if (typeSmevService != "1")
                {
                    String address = String.Empty;
                    if (String.IsNullOrWhiteSpace(Current.AddressSmevService))
                        address = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.AddressSmevService).ValueData;
                    else
                        address = Current.AddressSmevService;
                    var client = new SMEVServiceClient(_nameEndPoint, address);

                    bool withLocalSigned = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.LocalMessageSigning).ValueData == "1" ;
                    bool requestReadingSmev3 = IS.Core.Data.GISGMPHelper.CheckVersionGisGmpFromVersionSmev((new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.VersionGisGmp).ValueData, false, true);

                    // typeQuery is used only in the direct call. The signed path builds its
                    // message from chargeIdentifier alone.
                    if (!withLocalSigned || requestReadingSmev3)
                    {
                        // The direct call identifies the requester by Current.Inspector_Id.
                        quittances = client.RequestQuittancesByCharge(chargeIdentifier,
                                                     Current.Inspector_Id,
                                                     typeQuery).ToList();
                    }
                    else
                    {
                        // The message to be signed contains only the charge identifier.
                        string xmlResult = client.GetRequestQuittancesByChargeMessage(chargeIdentifier);

                        string xmlResultSigned = SmevClientSigner.SignXmlOnClient(xmlResult, Thumbprint);
                        quittances = client.RequestQuittancesSigned(xmlResultSigned);
                    }

                    client.Close();
                }
            }
            return quittances;
        }


        /// <summary>
        /// Запрос списка платежей на ГИС ГМП по начислению
        /// </summary>
        /// <param name="chargeIdentifier">Уникальный номер начисления</param>
        /// <param name="typeQuery">Тип запроса, в зависимости от версии СМЭВ и ГИС ГМП</param>
        /// <param name="inspectorId">Идентификатор сотрудника, инициирующего запрос</param>
        /// <returns>Список платежей</returns>
        public List<GISGMPPayment> RequestPaymentsByCharge(String chargeIdentifier, Int64? typeQuery, Int64 inspectorId)
        {
            var result = new List<GISGMPPayment>();
            var resultShafl = new SMEVQuestion();
            // A failed version check throws with ResultText, like the payer-based RequestPayments.
            var valid = CheckServiceVersion(out resultShafl);

            if (!valid)
                throw new ApplicationException(resultShafl.ResultText);

            using (UnitOfWork unit = new UnitOfWork(false))
            {
                String typeSmevService = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.TypeSmevService).ValueData;
                if (typeSmevService != "1")
                {
                    // The signing option is read before the address here. The order has no effect,
                    // because both reads go through the same unit before any remote call is made.
                    bool withLocalSigned = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.LocalMessageSigning).ValueData == "1";
                    String address = String.Empty;
                    if (String.IsNullOrWhiteSpace(Current.AddressSmevService))
                        address = (new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.AddressSmevService).ValueData;
                    else
                        address = Current.AddressSmevService;
                    var client = new SMEVServiceClient(_nameEndPoint, address);
                    bool requestReadingSmev3 = IS.Core.Data.GISGMPHelper.CheckVersionGisGmpFromVersionSmev((new RegionOptionDAO(unit)).Get((long)Core.Model.RegionOption.VersionGisGmp).ValueData, false, true);

                    // The branch rule is the same as in the other GIS GMP methods. The direct call
                    // uses the inspectorId argument and typeQuery.
                    if (!withLocalSigned || requestReadingSmev3)
                    {
                        result = client.RequestPaymentsByCharge(chargeIdentifier,
                                                                           inspectorId,
                                                                           typeQuery).ToList();
                    }
                    else
                    {
                        // On the signed path, inspectorId and typeQuery are not sent; the message
                        // carries only chargeIdentifier.
                        string xmlResult = client.GetRequestPaymentsByChargeMessage(chargeIdentifier);

                        string xmlResultSigned = SmevClientSigner.SignXmlOnClient(xmlResult, Thumbprint);
                        result = client.RequestPaymentsSigned(xmlResultSigned);
                    }

                    client.Close();
                }
            }
            // The list is empty when the service type is "1". Otherwise it holds the payments
            // returned by the chosen branch.
            return result;
        }
        #endregion
        #endregion
    }
}
