/*
 * Sends a charge record to the SMEV service, tracks the result of its processing, and builds and
 * sends Rosreestr data queries through the same SOAP client. The progress-reporting AddCharge
 * checks the service version and resolves the service address from the user's setting or region
 * option 68. It then loads the stored charge and either polls the status of a package that was
 * already sent or sends the charge, optionally signing the XML on the client and polling for the
 * outcome. Progress between calls is kept on the stored charge itself: a non-null PackageId means
 * a package is awaiting a result, and IsSended marks a confirmed send.
 */
namespace IS.GTNExpert.DAL.SMEV
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Windows.Forms;
    using IS.Core.Data;
    using IS.GTNExpert.Core.Data;
    using IS.GTNExpert.Core.Data.SMEV3.FGISEGRN;
    using IS.GTNExpert.DAL.Common;
    using IS.GTNExpert.DAL.Common.SMEVServiceReference;
    using IS.GTNExpert.DAL.NSI;
    using IS.GTNExpert.Platform.DAL.Common;
    using IS.GTNExpert.Platform.Common.Delegates;
    using IS.GTNExpert.DAL.SMEV.QueryType;
    using IS.GTNExpert.Core.Data.SMEV3.FGISEGRN.OwnerType;
    using IS.GTNExpert.Core.Data.SMEV3.FGISEGRN.Interface;

    /// <summary>
    /// Агент по работе с СМЭВ-сервисом
    /// </summary>
    public partial class SMEVAgent
    {
        #region Администратиное-наказание

        /// <summary>
        /// Returns true when the charge is confirmed as accepted, false when it is still being
        /// processed, and throws ApplicationException with the service text when the service
        /// reports any other result. output receives a percentage and a status line, packageId is
        /// set only on the send path, and signXMLInWeb lets the caller supply XML that is already
        /// signed, which skips client-side signing.
        /// </summary>
        public bool AddCharge(GISGMPCharge gisgmpCharge, Action<int, string> output, out string packageId, string signXMLInWeb = "")
        {
            packageId = null;
            output(0, "Проверка версии СМЭВ");
            SMEVQuestion smevQuestion;
            // A failed version check ends the call with false and leaves packageId null, without
            // touching the database.
            if (!CheckServiceVersion(out smevQuestion))
            {
                return false;
            }

            using (var uow = new UnitOfWork())
            {
                string addressService = string.Empty;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                {
                    addressService = new RegionOptionDAO(uow).Get(68).ValueData; //68 Адрес столичного сервиера отправки данных в СМЭВ.
                }
                else
                {
                    addressService = Current.AddressSmevService;
                }
                var smevSoapClient = new SMEVServiceClient(_nameEndPoint, addressService);
                var isAdditionalSign = new RegionOptionDAO(uow).Get(119).ValueData == "1"; //required sign clientside 119 в информации о конфигурации
                string result;
                // The charge is reloaded by Id so that its PackageId and IsSended reflect the
                // database rather than the passed-in object. Single throws if no row matches.
                var chargeCurrent = uow.DbSet<GISGMPCharge>().Single(x => x.Id == gisgmpCharge.Id);
                // The value of region option 221 decides whether the older GIS GMP flow is used,
                // which changes both branches below.
                var isOldGisGmp = new RegionOptionDAO(uow).Get(221).ValueData.CheckVersionGisGmpFromVersionSmev();
                // A stored PackageId means an earlier send is still awaiting its outcome, so this
                // branch only asks for that package's status and does not send the charge again.
                if (chargeCurrent.PackageId != null)
                {
                    // In the older flow, a pending package cannot be queried from here, so the
                    // user is told to wait.
                    if (isOldGisGmp)
                    {
                        throw new ApplicationException("Дождитесь окончания обработки начисления");
                    }
                    result = null;
                    if (isAdditionalSign)
                    {
                        if (string.IsNullOrWhiteSpace(signXMLInWeb))
                        {
                            output(25, "Формирование пакета");
                            var checkPackageMessage = smevSoapClient.GetCheckPackageMessage(chargeCurrent.PackageId);
                            output(50, "Подпись пакета");
                            // The status request must be signed with the certificate identified by
                            // Thumbprint before CheckPackageClientSigned accepts it.
                            signXMLInWeb = SmevClientSigner.SignXmlOnClient(checkPackageMessage, Thumbprint);
                        }
                        output(75, "Запрос подтверждения приема начисления");
                        result = smevSoapClient.CheckPackageClientSigned(signXMLInWeb, chargeCurrent.PackageId);
                    }
                    else
                    {
                        output(50, "Запрос подтверждения приема начисления");
                        result = smevSoapClient.CheckPackage(chargeCurrent.PackageId);
                    }
                    output(90, "Ответ получен. Обработка ответа");
                    smevSoapClient.Close();
                    // A null reply is treated as success: the charge is marked sent and PackageId
                    // is cleared so that later calls take the send branch.
                    if (result == null)
                    {
                        chargeCurrent.IsSended = true;
                        chargeCurrent.PackageId = null;
                        uow.SaveChanges();
                        output(100, "Обработка отправки завершена");
                        return true;
                    }

                    output(100, "Обработка ответа завершена");
                    // The reply "Charge processing is NOT YET FINISHED" keeps PackageId, so the
                    // next call polls again and the method returns false. Any other text clears
                    // PackageId, so the next call resends, and the text is thrown as the error.
                    if (!result.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                    {
                        chargeCurrent.PackageId = null;
                        uow.SaveChanges();
                        throw new ApplicationException(result);
                    }
                    return false;
                }
                else
                {
                    string checkServis = null;
                    try
                    {
                        // The wait cursor is restored in the finally block, even when a SOAP call
                        // or signing throws.
                        Cursor.Current = Cursors.WaitCursor;
                        if (isAdditionalSign)
                        {
                            output(10, "Формирование начисления");
                            // With client signing in the newer flow, the charge XML is fetched
                            // from the service, signed locally, and submitted. The status check is
                            // then signed and sent as well.
                            if (!isOldGisGmp)
                            {
                                string signedXml;
                                if (string.IsNullOrWhiteSpace(signXMLInWeb))
                                {
                                    var checkPackageMessage = smevSoapClient.GetChargeMessageForAdd(chargeCurrent);
                                    output(20, "Подпись начисления");
                                    signedXml = SmevClientSigner.SignXmlOnClient(checkPackageMessage, Thumbprint, true);
                                }
                                else
                                {
                                    signedXml = signXMLInWeb;
                                }

                                output(30, "Отправка начисления");
                                packageId = smevSoapClient.AddClientSignedCharge(signedXml, chargeCurrent.Id);
                                output(40, "Запрос результата отправки начисления");
                                // The status request needs its own signed message for the new
                                // packageId, unless the caller supplied pre-signed XML.
                                if (string.IsNullOrWhiteSpace(signXMLInWeb))
                                {
                                    string xml = smevSoapClient.GetCheckPackageMessage(packageId);
                                    signedXml = SmevClientSigner.SignXmlOnClient(xml, Thumbprint);
                                }
                                checkServis = smevSoapClient.CheckPackageClientSigned(signedXml, packageId);
                                output(50, "Ответ получен. Обработка ответа");
                                if (checkServis != null && checkServis.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                                {
                                    // Polls up to 12 more times while the reply still says
                                    // processing is not finished. The waits are 3 s, then 5 s,
                                    // then 10 s for the remaining ten tries, about 108 s in total,
                                    // with progress going 53, 56, … up to 86.
                                    for (int i = 0; i < 12; i++)
                                    {
                                        output(50 + (i + 1) * 3, (i + 1) + " попытка запроса результата отправки.");
                                        int time;
                                        switch (i)
                                        {
                                            case 0:
                                                time = 3000;
                                                break;
                                            case 1:
                                                time = 5000;
                                                break;
                                            default:
                                                time = 10000;
                                                break;
                                        }
                                        System.Threading.Thread.Sleep(time);
                                        // Each retry signs a fresh status request, because a new
                                        // message is built for every check.
                                        if (string.IsNullOrWhiteSpace(signXMLInWeb))
                                        {
                                            var checkPackageMessage = smevSoapClient.GetCheckPackageMessage(packageId);
                                            signedXml = SmevClientSigner.SignXmlOnClient(checkPackageMessage, Thumbprint);
                                        }
                                        checkServis = smevSoapClient.CheckPackageClientSigned(signedXml, packageId);
                                        // Stops polling on a null reply (success) or on any reply
                                        // other than the not-finished one (an error handled
                                        // below).
                                        if (checkServis == null || !checkServis.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {

                                output(30, "Отправка начисления");
                                // In the older flow, and also without client signing below, the
                                // passed-in gisgmpCharge rather than the reloaded record is sent,
                                // and no status is polled here.
                                packageId = smevSoapClient.AddCharge(gisgmpCharge);
                            }
                        }
                        else
                        {
                            output(30, "Отправка начисления");
                            packageId = smevSoapClient.AddCharge(gisgmpCharge);
                        }
                        smevSoapClient.Close();
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                    }

                    output(90, "Обработка результата отправки начисления");
                    if (isAdditionalSign)
                    {
                        if (!isOldGisGmp)
                        {
                            // A null status after sending means the charge was accepted, so it is
                            // marked sent.
                            if (checkServis == null)
                            {
                                // PackageId is forced into the update through the context entry.
                                // In this branch the tracked value is already null, so a plain
                                // assignment would not be saved as a change.
                                uow._context.Entry(chargeCurrent).Property(u => u.PackageId).CurrentValue = null;
                                uow._context.Entry(chargeCurrent).Property(u => u.PackageId).IsModified = true;
                                chargeCurrent.IsSended = true;
                                uow.SaveChanges();
                                output(100, "Обработка отправки завершена");
                                return true;
                            }
                            else if (!checkServis.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                            {
                                output(100, "Обработка отправки завершена");
                                chargeCurrent.IsSended = false;
                                uow.SaveChanges();
                                throw new ApplicationException(checkServis);
                            }
                            else
                            {
                                output(100, "Обработка отправки завершена");
                                // Still processing after all retries: the new packageId is stored
                                // so that the next call goes through the status-polling branch.
                                chargeCurrent.PackageId = packageId;
                                chargeCurrent.IsSended = false;
                                uow.SaveChanges();
                                return false;
                            }
                        }
                        else
                        {
                            // The older flow never polls here, so the package is always stored as
                            // pending and false is returned.
                            chargeCurrent.IsSended = false;
                            chargeCurrent.PackageId = packageId;
                            uow.SaveChanges();
                            output(100, "Обработка отправки завершена");
                            return false;
                        }
                    }
                    else if (packageId != null)
                    {
                        chargeCurrent.IsSended = false;
                        chargeCurrent.PackageId = packageId;
                        uow.SaveChanges();
                        output(100, "Обработка отправки завершена");
                        return false;
                    }
                    else
                    {
                        // No package id from an unsigned send is treated as an immediate success.
                        // Only this path reaches the final return true below.
                        chargeCurrent.IsSended = true;
                        uow._context.Entry(chargeCurrent).Property(u => u.PackageId).CurrentValue = null;
                        uow._context.Entry(chargeCurrent).Property(u => u.PackageId).IsModified = true;
                        uow.SaveChanges();
                    }
                }
            }
            output(100, "Обработка отправки завершена");
            return true;
        }

        #endregion

        #region Росреестр

        /// <summary>
        /// Запрос данных у Росреестра
        /// </summary>
        public bool RosreqisterRequest(RogregisterTypeQuery rogregisterQuery)
        {
            // Builds one Rosreestr query from the user's choices and sends it. It returns true
            // once the service call completes and signals every failure by throwing.
            using (var uow = new UnitOfWork())
            {
                // Region option 385 provides the declarant registration date. The query cannot be
                // built without it, so the check runs before any client is created.
                var registerDate = new RegionOptionDAO(uow).GetDateTimeOption(385);
                if (!registerDate.HasValue)
                {
                    throw new ApplicationException("Заполните дату регистрации ГТН в опциях!");
                }

                string addressService = string.Empty;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                {
                    addressService = new RegionOptionDAO(uow).Get(68).ValueData; //68 Адрес столичного сервиера отправки данных в СМЭВ.
                }
                else
                {
                    addressService = Current.AddressSmevService;
                }
                var smevSoapClient = new SMEVServiceClient(_nameEndPoint, addressService);

                // The query type is chosen by matching ActionCode against these two parameter
                // classes. An unmatched ActionType is rejected below.
                var queryParams = new List<RosregisterQueryParam>();
                queryParams.Add(new RequestType23RosregisterQueryParam());
                queryParams.Add(new RequestType24RosregisterQueryParam());

                var requestParams = new List<RequestRosregisterParam>()
                {
                    new CadastrNumberRequestRosregisterParam(),
                    new ExtractSubjectRequestRosregisterParam(),
                    new CadastralPlanTerritoryRequestRosregisterParam(),
                };

                // Both lists are built anew on each call, so the parameter object filled in below
                // is never shared between requests.
                var queryParam = queryParams.SingleOrDefault(x => x.ActionCode == rogregisterQuery.ActionType);
                if (queryParam == null)
                {
                    throw new ArgumentException("Неизвестный вид запроса.");
                }
                queryParam.Inspector_Id = Current.Inspector_Id;
                queryParam.Person_Id = rogregisterQuery.Person_Id;
                queryParam.Pgu_Id = rogregisterQuery.Pgu_Id;
                // The declarant is always the current inspectorate, whatever person or application
                // the query is about.
                queryParam.Declarant = new DeclarantRosregisterParam()
                {
                    Inn = Current.Inspectorate.INN,
                    KPP = Current.Inspectorate.KPP,
                    Name = Current.Inspectorate.Name,
                    OGRN = Current.Inspectorate.OGRN,
                    PhoneNumber = Current.Inspectorate.PhoneNumber,
                    Email = Current.Inspectorate.Email,
                    RegistrationDate = registerDate,
                };
                // Every call gets a new GUID as its external number, so repeating the same query
                // produces a distinct request.
                queryParam.ExternalNumber = Guid.NewGuid().ToString();
                queryParam.ReasonQuery = rogregisterQuery.ReasonQuery;
                queryParam.RegionCode = rogregisterQuery.RegionCode;

                // When SubtypeQueryCode matches none of the three subtypes, the request falls back
                // to a cadastral-number-only request.
                queryParam.Request = requestParams.SingleOrDefault(x => x.Code == rogregisterQuery.SubtypeQueryCode);
                if (queryParam.Request == null)
                {
                    queryParam.Request = new OnlyCadastrNumberRequestRosregisterParam();
                }
                // Every request type implementing ICadastrNumberParam receives the cadastral
                // number, including the fallback type.
                if (queryParam.Request is ICadastrNumberParam)
                {
                    (queryParam.Request as ICadastrNumberParam).CadastrNumber = rogregisterQuery.CadastrNumber;
                }
                if (queryParam.Request is CadastrNumberRequestRosregisterParam)
                {
                    // The object type is looked up only when an id was chosen. An id with no match
                    // in FGISEGRNTypeObjectRequest.Types leaves TypeObjectRequest null.
                    if (rogregisterQuery.TypeObject_Id != null)
                    {
                        (queryParam.Request as CadastrNumberRequestRosregisterParam).TypeObjectRequest = FGISEGRNTypeObjectRequest.Types.FirstOrDefault(x => x.Id == rogregisterQuery.TypeObject_Id);
                    }
                }

                if (queryParam.Request is ExtractSubjectRequestRosregisterParam)
                {
                    // Owner details are needed only for extract-by-subject requests: TypePerson 3
                    // fills a person owner from the name and birth date, 2 fills an organization
                    // owner from name, OGRN and INN, and any other value is rejected.
                    switch (rogregisterQuery.TypePerson)
                    {
                        case 3:
                            var personOwner = new PersonOwner();
                            personOwner.Surname = rogregisterQuery.Surname;
                            personOwner.Firstname = rogregisterQuery.Firstname;
                            personOwner.Middlename = rogregisterQuery.Middlename;
                            personOwner.BirthDate = rogregisterQuery.BirthDate;
                            (queryParam.Request as ExtractSubjectRequestRosregisterParam).Owner = personOwner;
                            break;
                        case 2:
                            var organizationOwner = new OrganizationOwner();
                            organizationOwner.Name = rogregisterQuery.Name;
                            organizationOwner.Ogrn = rogregisterQuery.Ogrn;
                            organizationOwner.Inn = rogregisterQuery.Inn;
                            (queryParam.Request as ExtractSubjectRequestRosregisterParam).Owner = organizationOwner;
                            break;
                        default:
                            throw new ArgumentException("Неизвестный тип владельца.");
                    }
                }

                string output;
                // IsValidate reports its message through output, which is thrown as-is, so the
                // request is never sent while invalid.
                if (!queryParam.IsValidate(out output))
                {
                    throw new Exception(output);
                }

                // The service response is not inspected, so the method's true result only means
                // the send completed without an exception.
                var responseRosregister = smevSoapClient.SendRosregisterQuery(queryParam);
                smevSoapClient.Close();

                return true;
            }
        }
        #endregion

        /// <summary>
        /// Unlike the progress-reporting overload, a failed version check here throws with the
        /// check's ResultText instead of returning false. The send itself is delegated to
        /// AddChargeAndSend together with the optional callback.
        /// </summary>
        public bool AddCharge(GISGMPCharge gisgmpCharge, CreateEpguStatus8WithSend func = null)
        {
            SMEVQuestion smevQuestion;
            if (!CheckServiceVersion(out smevQuestion))
                throw new ApplicationException(smevQuestion.ResultText);
            return AddChargeAndSend(gisgmpCharge, func);
        }

    }
}
