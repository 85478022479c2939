/*
 * Wraps calls from this application to a remote SMEV service through a WCF client, returning
 * either stored SMEVQuestion records or plain results. Construction first asks the service for its
 * version and certificate date when the values cached in Current are incomplete, checks that the
 * service session belongs to the same database, and then loads the client certificate thumbprint
 * from the local appConfig.xml. Each request method resolves the service address, preferring
 * Current.AddressSmevService and falling back to region option 68, opens a fresh client, makes one
 * call and closes it. The client returns an id, which is then used to load the SMEVQuestion or is
 * turned into an error record. Only the constructor and GetGisGmpInfoWithSession use the shared
 * cached client held in _smevServiceClient.
 */
namespace IS.GTNExpert.DAL.SMEV
{
    using IS.GTNExpert.Core.Data;
    using IS.GTNExpert.DAL.Common.SMEVServiceReference;
    using IS.GTNExpert.Platform.Common;
    using IS.GTNExpert.Platform.DAL.Common;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel;
    using System.Xml;
    using Common;
    using SMEVServiceGISGMPInfo = IS.GTNExpert.Platform.DAL.Common.SMEVServiceReference.SMEVServiceGISGMPInfo;

    public partial class SMEVAgent
    {
        /// <summary>
        /// Cached client backing the smevServiceClient property; it is replaced whenever it has
        /// been closed or faulted, so closing it after a call makes the next read build a new one.
        /// </summary>
        private SMEVServiceClient _smevServiceClient;
        /// <summary>
        /// Set by the constructors from NetMachineDAO and passed to GetGisGmpInfoWithSession so the
        /// service can report the session it sees for this machine and inspector.
        /// </summary>
        private long? netMachineId;

        /// <summary>
        /// The client is built once and kept until it is closed or faulted, so the reads that
        /// make a call and the one that closes it share one client. An address set in Current
        /// takes precedence over region option 68.
        /// </summary>
        private SMEVServiceClient smevServiceClient
        {
            get
            {
                // A closed client cannot be reopened in WCF, so the Close calls elsewhere in this
                // class leave the field unusable and force a rebuild here on the next read.
                if (this._smevServiceClient == null || this._smevServiceClient.State == CommunicationState.Closed
                    || this._smevServiceClient.State == CommunicationState.Faulted)
                {
                    // The unit of work is opened on every rebuild, even when Current already holds
                    // an address and the database is not read.
                    using (var UnitOfWork = new UnitOfWork(false))
                    {
                        var smevServiceAddress = string.Empty;
                        // A blank or whitespace-only override counts as unset, so only a non-blank
                        // Current.AddressSmevService skips the region option lookup.
                        if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                        {
                            smevServiceAddress = new RegionOptionDAO(UnitOfWork).Get(68).ValueData;
                        }
                        else
                        {
                            smevServiceAddress = Current.AddressSmevService;
                        }

                        this._smevServiceClient = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);
                    }
                }

                return this._smevServiceClient;
            }
        }

        /// <summary>
        /// Prefix for every error ResultText built below; in the catch blocks the full exception
        /// message is appended directly, with no separator.
        /// </summary>
        private string _errorMessage = "Запрос не выполнен.";


        

        /// <summary>
        /// The service handshake runs only while Current lacks either the certificate date or the
        /// service version. Because Current is shared, a successful handshake by one instance lets
        /// later instances skip it. If the version or date cannot be parsed, the value stays unset
        /// and the next instance queries the service again. The thumbprint is loaded in every case.
        /// </summary>
        public SMEVAgent(bool checkSession, long? Inspector_Id, bool forLoginForm = false)
        {

            // Both values must be present to skip the handshake; having only one of them is not
            // enough.
            if (!Current.CertDate.HasValue || !Current.VersionSMEVService.HasValue)
            {
                using (var UnitOfWork = new UnitOfWork(false))
                {
                    // The login form passes forLoginForm, which skips the service query entirely,
                    // so no inspector id is needed yet.
                    if (!forLoginForm)
                    {
                        // Outside the login form an inspector id is required, because
                        // NetMachineDAO.GetId needs it to find the login attempt.
                        if (Inspector_Id == null)
                        {
                            throw new Exception("Отстутствует идентификатор инспектора.");
                        }
                        //вытаскиваем идентификатор попытки входа пользователя, необходимый для привязки задания СМЭВ к данной попытке (проверка подключения к нужной БД).
                        this.netMachineId = new NetMachineDAO(UnitOfWork).GetId(Current.MachineName, Current.NetNumber, Inspector_Id.Value);

                        // This read of smevServiceClient builds or reuses the cached client, and
                        // the Close after the block acts on that same instance.
                        var gisGmpInfo = smevServiceClient.GetGisGmpInfoWithSession(netMachineId);
                        if (gisGmpInfo != null)
                        {
                            // When checkSession is false the session comparison is skipped, but
                            // the version and date are still taken from the reply.
                            if (checkSession && !CheckSessionId(gisGmpInfo.NetMachineSessionId, UnitOfWork))
                            {
                                // Thrown inside the using block, so the unit of work is disposed
                                // before the exception leaves the constructor.
                                throw new ApplicationException("SMEVService настроен на другую базу.");
                            }

                            // The version is read as a decimal in fr-FR, where the decimal
                            // separator is a comma, after dots are changed to commas; for example
                            // "2.5" becomes "2,5" and parses to 2.5. A value that fails to parse
                            // leaves Current.VersionSMEVService unchanged.
                            decimal version = 0;
                            if (!string.IsNullOrWhiteSpace(gisGmpInfo.ServiceVersion) &&
                                decimal.TryParse(gisGmpInfo.ServiceVersion.Replace(".", ","), NumberStyles.Any, new CultureInfo("fr-FR"), out version))
                            {
                                Current.VersionSMEVService = version;
                            }

                            DateTime dt;
                            // The certificate date string is parsed with Russian culture rules,
                            // which read dates day first. A failed parse leaves Current.CertDate
                            // as it was.
                            if (DateTime.TryParse(gisGmpInfo.CertDate, CultureInfo.GetCultureInfo("ru-RU"), DateTimeStyles.None, out dt))
                            {
                                Current.CertDate = dt;
                            }
                            // Copied without any check, so a null FSSP version from the service
                            // overwrites the cached value. Only this constructor sets it.
                            Current.VersionFSSPService = gisGmpInfo.FSSPServiceVersion;
                        }

                        // Closes the cached client so the next read of smevServiceClient opens a
                        // new channel.
                        smevServiceClient.Close();
                    }
                }
            }
            Thumbprint = LoadThumbprint();
        }

        /// <summary>
        /// Uses the session-checking path with the inspector taken from Current, so it throws when
        /// Current.Inspector_Id is null.
        /// </summary>
        public SMEVAgent()
            : this(true, Current.Inspector_Id)
        {
        }

        /// <summary>
        /// Same as the parameterless constructor, except the caller chooses whether the session is
        /// compared.
        /// </summary>
        public SMEVAgent(bool checkSession)
            : this(checkSession, Current.Inspector_Id)
        {

        }

        /// <summary>
        /// Variant that talks to an explicitly given endpoint name and address through a local
        /// client instead of the cached one. It always compares the session and does not update
        /// VersionFSSPService.
        /// </summary>
        public SMEVAgent(string nameEndPoint, string optionsValueData)
        {
            if (!Current.CertDate.HasValue || !Current.VersionSMEVService.HasValue)
            {
                using (var UnitOfWork = new UnitOfWork(false))
                {
                    new RegionOptionDAO(UnitOfWork).Get(68);
                    var client = new SMEVServiceClient(nameEndPoint, optionsValueData);

                    //вытаскиваем идентификатор попытки входа пользователя, необходимый для привязки задания СМЭВ к данной попытке (проверка подключения к нужной БД).
                    this.netMachineId = new NetMachineDAO(UnitOfWork).GetId(Current.MachineName, Current.NetNumber, Current.Inspector_Id);

                    // The reply is checked only when it is not null; a null reply leaves Current
                    // untouched, and the thumbprint is still loaded below.
                    var gisGmpInfo = client.GetGisGmpInfoWithSession(this.netMachineId);
                    if (gisGmpInfo != null)
                    {
                        // Unlike the main constructor, there is no flag here to skip the session
                        // comparison.
                        if (!CheckSessionId(gisGmpInfo.NetMachineSessionId, UnitOfWork))
                        {
                            throw new ApplicationException("SMEVService настроен на другую базу.");
                        }


                        // Same comma-swap parse in fr-FR as the main constructor, so "2.5" is
                        // stored as 2.5.
                        decimal version = 0;
                        if (!string.IsNullOrWhiteSpace(gisGmpInfo.ServiceVersion) && decimal.TryParse(gisGmpInfo.ServiceVersion.Replace(".", ","), NumberStyles.Any, new CultureInfo("fr-FR"), out version))
                        {
                            Current.VersionSMEVService = version;
                        }

                        DateTime dt;

                        if (DateTime.TryParse(gisGmpInfo.CertDate, CultureInfo.GetCultureInfo("ru-RU"), DateTimeStyles.None, out dt))
                        {
                            Current.CertDate = dt;
                        }
                        
                    }

                    // Closed only on the normal path; the exception thrown above leaves the block
                    // before this line runs.
                    client.Close();
                }
            }
            Thumbprint = LoadThumbprint();
        }

        /// <summary>
        /// Built with a literal backslash, so the path has the Windows form folder\appConfig.xml.
        /// </summary>
        private string _appFile
        {
            get 
            {
                return AdministrationDAO.GetAppDataFolder() + "\\appConfig.xml"; 
            }
        }

        /// <summary>
        /// Returns the inner text of the first element with the given tag name anywhere in the
        /// document. It falls back to defaultValue when the document is null, the tag is absent, or
        /// any exception occurs while reading.
        /// </summary>
        private string TryRead(XmlDocument doc, string paramName, string defaultValue)
        {
            try
            {
                if (doc != null && doc.GetElementsByTagName(paramName).Count > 0 && doc.GetElementsByTagName(paramName).Item(0).InnerText != null)
                {
                    return doc.GetElementsByTagName(paramName).Item(0).InnerText;
                }
            }
            catch { }
            
            return defaultValue;
        }
        
        /// <summary>
        /// Region code 50 is served by RequestCatalog, which already returns a string. Every other
        /// code goes through RequestServiceCatalog, and its result is turned into a string with
        /// ToString.
        /// </summary>
        public string RequestGISGMPServiceCatalog(byte regionCode)
        {

            if (regionCode == 50)
            {
                return this.RequestCatalog();
            }
            else
            {
                return this.RequestServiceCatalog().ToString();
            }


        }

        /// <summary>
        /// Yields null when the file is missing or cannot be parsed as XML, as well as when it has
        /// no ClientThumbprint element. The signed payment request then receives that null.
        /// </summary>
        private string LoadThumbprint()
        {
            XmlDocument appSetting = new XmlDocument();
            try
            {
                if (System.IO.File.Exists(_appFile))
                {
                    appSetting.Load(this._appFile);
                }
                else
                {
                    appSetting = null;
                }
            }
            catch (Exception)
            {
                appSetting = null;
            }
            // A null document tells TryRead to return the default, so the three failure cases all
            // end as a null thumbprint.
            return TryRead(appSetting, "ClientThumbprint", null);
        }
        
        /// <summary>
        /// Set once by each constructor and used in RequestPaymentsSMEV to sign the request XML on
        /// the client side.
        /// </summary>
        public string Thumbprint { get; set; }

        /// <summary>
        /// Запрос в ЦАВЕИ
        /// </summary>
        private SMEVQuestion FederalLicenseRequestSMEV(string person_INN, string person_OGRN, long inspector_Id,
                                                           long? person_Id, string pguId, bool smev3)
        {
            // Sends one licence request and returns the stored SMEVQuestion for the id the service
            // reports. Failures come back as an error SMEVQuestion instead of an exception, so
            // callers must check ShortResultText or ResultText rather than catch.
            SMEVQuestion result = null;
            long id = -1;
            using (var unitB = new UnitOfWork(false))
            {
                try
                {
                    string smevServiceAddress = string.Empty;
                    if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    {
                        smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                    }
                    else
                    {
                        smevServiceAddress = Current.AddressSmevService;
                    }
                    var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);
                    // smev3 selects the newer operation. Note that it takes person_Id before
                    // inspector_Id, the reverse of the older call, and passes null as its last
                    // argument.
                    if (!smev3)
                    {
                        id = client.FederalLicenseRequest(person_INN, person_OGRN, inspector_Id, person_Id, pguId);
                    }
                    else
                    {
                        id = client.FederalLicenseRequestSmev3(person_INN, person_OGRN, person_Id, inspector_Id, pguId, null);
                    }
                    client.Close();
                    // A positive id means the service stored the question, and it is read back
                    // from the database through the same unit of work. Zero or a negative value is
                    // treated as a failed request.
                    if (id > 0)
                    {
                        result = new SMEVQuestionDAO(unitB).GetById(id);
                    }
                    else
                    {
                        result = new SMEVQuestion()
                        {
                            ShortResultText = "Ошибка",
                            ResultText = _errorMessage,
                        };
                    }
                }
                catch (Exception ex)
                {
                    // Covers failures in the address lookup, the service call and the database
                    // read alike. The full exception message goes both into ResultText, after the
                    // prefix, and into ResultXml.
                    result = new SMEVQuestion()
                    {
                        ShortResultText = "Ошибка",
                        ResultText = _errorMessage + ExceptionHelper.GetFullMessage(ex),
                        ResultXml = ExceptionHelper.GetFullMessage(ex)
                    };
                }
            }
            return result;
        }

        private SMEVQuestion FNSRequestSMEV(bool isUL, long inspector_Id, long? person_Id, string epguId, string INN, string OGRN, string OGRIN)
        {
            // FNS request with only one service operation. It has the same address resolution, id
            // check and error handling as the licence request.
            SMEVQuestion result = null;
            long id = -1;
            using (var unitB = new UnitOfWork(false))
            {
                try
                {
                    string smevServiceAddress = string.Empty;
                    if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    {
                        smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                    }
                    else
                    {
                        smevServiceAddress = Current.AddressSmevService;
                    }
                    var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);
                    id = client.FNSRequest(isUL, inspector_Id, person_Id, epguId, INN, OGRN, OGRIN);
                    client.Close();
                    if (id > 0)
                    {
                        result = new SMEVQuestionDAO(unitB).GetById(id);
                    }
                    else
                    {
                        // Only ResultText is filled on this path; unlike the other error results,
                        // ShortResultText is not set to "Ошибка".
                        result = new SMEVQuestion()
                        {
                            ResultText = _errorMessage,
                        };
                    }
                }
                catch (Exception ex)
                {
                    result = new SMEVQuestion()
                    {
                        ShortResultText = "Ошибка",
                        ResultText = _errorMessage + ExceptionHelper.GetFullMessage(ex),
                        ResultXml = ExceptionHelper.GetFullMessage(ex)
                    };
                }
            }
            return result;
        }

        /// <summary>
        /// The full FNS request. smev3 switches to FNSRequestSmev3, which receives INN and OGRN but
        /// is given null in place of OGRIN.
        /// </summary>
        private SMEVQuestion FNSFullRequestSMEV(bool isUL, long inspector_Id, long? person_Id, string epguId, string INN, string OGRN, string OGRIN, bool smev3)
        {
            SMEVQuestion result = null;
            long id = -1;
            using (var unitB = new UnitOfWork(false))
            {
                try
                {
                    string smevServiceAddress = string.Empty;
                    if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    {
                        smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                    }
                    else
                    {
                        smevServiceAddress = Current.AddressSmevService;
                    }
                    var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);
                    if (!smev3)
                    {
                        id = client.FNSFullRequest(isUL, inspector_Id, person_Id, epguId, INN, OGRN, OGRIN);
                    }
                    else
                    {
                        id = client.FNSRequestSmev3(isUL, inspector_Id, person_Id, epguId, INN, OGRN, null);
                    }
                    client.Close();
                    // A positive id loads the stored question; any other value produces the
                    // generic error record.
                    if (id > 0)
                    {
                        result = new SMEVQuestionDAO(unitB).GetById(id);
                    }
                    else
                    {
                        result = new SMEVQuestion()
                        {
                            ShortResultText = "Ошибка",
                            ResultText = _errorMessage
                        };
                    }
                }
                catch (Exception ex)
                {
                    result = new SMEVQuestion()
                    {
                        ShortResultText = "Ошибка",
                        ResultText = _errorMessage + ExceptionHelper.GetFullMessage(ex),
                        ResultXml = ExceptionHelper.GetFullMessage(ex)
                    };
                }
            }
            return result;
        }

        /// <summary>
        /// Asks the service to fetch the FNS reply for an earlier query and reports only whether it
        /// returned a positive question id. There is no try/catch, so address, service and WCF
        /// failures reach the caller as exceptions.
        /// </summary>
        public bool FNSResponseSMEV(bool isUL, long inspector_Id, long? person_Id, string querySmev_Id, long? query_Id)
        {
            bool result = false;
            using (var unitB = new UnitOfWork(false))
            {
                string smevServiceAddress = string.Empty;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                {
                    smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                }
                else
                {
                    smevServiceAddress = Current.AddressSmevService;
                }
                var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);

                // The unit of work serves only the address lookup; this call does not read from
                // the database.
                var smevQuestionId = client.GetFNSResponse(isUL, inspector_Id, person_Id, querySmev_Id, query_Id);
                client.Close();
                if (smevQuestionId > 0)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Full-reply counterpart of FNSResponseSMEV, with the same positive-id test and the same
        /// behaviour of letting exceptions escape.
        /// </summary>
        public bool FNSFullResponseSMEV(bool isUL, long inspector_Id, long? person_Id, string querySmev_Id, long? query_Id)
        {
            bool result = false;
            using (var unitB = new UnitOfWork(false))
            {
                string smevServiceAddress = string.Empty;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                {
                    smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                }
                else
                {
                    smevServiceAddress = Current.AddressSmevService;
                }
                var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);

                var smevQuestionId = client.GetFNSFullResponse(isUL, inspector_Id, person_Id, querySmev_Id, query_Id);
                client.Close();
                if (smevQuestionId > 0)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Accreditation or declaration lookup by number; IsDeclaration is passed through to both
        /// operations.
        /// </summary>
        private SMEVQuestion AccreditationeRequestSMEV(string number, long inspector_Id, long? person_Id, bool IsDeclaration, string pguId, bool smev3)
        {
            SMEVQuestion result = null;
            long id = -1;
            using (var unitB = new UnitOfWork(false))
            {
                try
                {
                    string smevServiceAddress = string.Empty;
                    if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    {
                        smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                    }
                    else
                    {
                        smevServiceAddress = Current.AddressSmevService;
                    }
                    var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);
                    // smev3 selects AccreditationRequestSmev3, which takes person_Id before
                    // inspector_Id and receives null as its last argument. Neither branch sends
                    // pguId to the service.
                    if (!smev3)
                    {
                        id = client.AccreditationeRequest(number, inspector_Id, person_Id, IsDeclaration);
                    }
                    else
                    {
                        id = client.AccreditationRequestSmev3(number, person_Id, inspector_Id, IsDeclaration, null);
                    }
                    client.Close();
                    if (id > 0)
                    {
                        result = new SMEVQuestionDAO(unitB).GetById(id);
                    }
                    else
                    {
                        result = new SMEVQuestion()
                        {
                            ShortResultText = "Ошибка",
                            ResultText = _errorMessage
                        };
                    }
                }
                catch (Exception ex)
                {
                    result = new SMEVQuestion()
                    {
                        ShortResultText = "Ошибка",
                        ResultText = _errorMessage + ExceptionHelper.GetFullMessage(ex),
                        ResultXml = ExceptionHelper.GetFullMessage(ex)
                    };
                }
            }
            return result;
        }

        /// <summary>
        /// Fetches the administrative-violation reply for an earlier query. Like the FNS reply
        /// methods, it returns true only for a positive id and lets exceptions propagate.
        /// </summary>
        public bool AdministrateViolationResponse(bool isUL, long inspector_Id, long? person_Id, string querySmev_Id, long? query_Id)
        {
            bool result = false;
            using (var unitB = new UnitOfWork(false))
            {
                string smevServiceAddress = string.Empty;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                {
                    smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                }
                else
                {
                    smevServiceAddress = Current.AddressSmevService;
                }
                var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);

                var smevQuestionId = client.GetAdministrativeViolationResponse(isUL, inspector_Id, person_Id, querySmev_Id, query_Id);
                client.Close();
                if (smevQuestionId > 0)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Запрос в ГИБДД
        /// </summary>
        private SMEVQuestion SendAdmViolationRequest(bool isUL, long inspector_Id, long? person_Id, long? operation_Id, string epguId, DateTime? birthdate, string driverLicenseNum, string surname, string firstName, string middleName, string numDoc, string GRZ, string uniqNumber, bool smev3)
        {
            // Sends a traffic-police request. With smev3 the request carries only names, birth
            // date and GRZ, and the document, licence and uniqNumber values are not sent.
            SMEVQuestion result = null;
            long id = -1;
            // Null or empty document and licence numbers become empty strings, so the Replace
            // calls below cannot fail on null.
            if (string.IsNullOrEmpty(numDoc))
            {
                numDoc = "";
            }
            if (string.IsNullOrEmpty(driverLicenseNum))
            {
                driverLicenseNum = "";
            }
            // Spaces are stripped before sending, so for example "12 34 567890" goes out as
            // "1234567890". This happens before the try block, so it runs even if the address
            // lookup later fails.
            numDoc = numDoc.Replace(" ", "");
            driverLicenseNum = driverLicenseNum.Replace(" ", "");
            using (var unitB = new UnitOfWork(false))
            {
                try
                {
                    string smevServiceAddress = string.Empty;
                    if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    {
                        smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                    }
                    else
                    {
                        smevServiceAddress = Current.AddressSmevService;
                    }
                    var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);
                    if (!smev3)
                    {
                        id = client.RequestAdministrativeViolation(isUL, inspector_Id, person_Id, operation_Id, epguId, birthdate,
                                                             driverLicenseNum, surname, firstName, middleName, numDoc, GRZ, uniqNumber);
                    }
                    else
                    {
                        // The MVD request takes person_Id before inspector_Id and gets null where
                        // the older call passed the document fields.
                        id = client.MVDRequestSmev3(person_Id, inspector_Id, epguId, firstName, surname, middleName, birthdate, null, GRZ);
                    }
                    client.Close();
                    if (id > 0)
                    {
                        result = new SMEVQuestionDAO(unitB).GetById(id);
                    }
                    else
                    {
                        result = new SMEVQuestion()
                        {
                            ShortResultText = "Ошибка",
                            ResultText = _errorMessage
                        };
                    }
                }
                catch (Exception ex)
                {
                    result = new SMEVQuestion()
                    {
                        ShortResultText = "Ошибка",
                        ResultText = _errorMessage + ExceptionHelper.GetFullMessage(ex),
                        ResultXml = ExceptionHelper.GetFullMessage(ex)
                    };
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the payments for the given payer identifiers. Region option 119 decides the
        /// route: exactly "1" builds the request message, signs it locally with Thumbprint and
        /// sends the signed XML. Any other value uses the unsigned request for the current
        /// inspector. There is no try/catch, so failures reach the caller.
        /// </summary>
        private List<GISGMPPayment> RequestPaymentsSMEV(List<string> payerIdentifiers)
        {
            using (var unitB = new UnitOfWork(false))
            {
                string smevServiceAddress = string.Empty;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                {
                    smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                }
                else
                {
                    smevServiceAddress = Current.AddressSmevService;
                }
                var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);

                // Compared as a string, so only the exact value "1" enables the signed route;
                // null, "0" or "true" all keep the unsigned route.
                var allowExternalRegionRequestForPayers =
                    new RegionOptionDAO(unitB).Get(119).ValueData == "1";
                List<GISGMPPayment> result = null;

                if (!allowExternalRegionRequestForPayers)
                {
                    long? requestNetMachineId;
                    // The out value for the net machine id is received but not used afterwards;
                    // ToList copies the returned collection into the result list.
                    result = client.RequestPaymentsOnListIdentifire(
                        out requestNetMachineId, payerIdentifiers, null, Current.Inspector_Id, null, null).ToList();
                }
                else
                {
                    // The message is built by the service, signed here with the certificate chosen
                    // by Thumbprint, and then sent back for execution.
                    var request = SmevClientSigner.SignXmlOnClient(client.GetRequestPaymentsOnListIdentifireMessage(payerIdentifiers, null),
                                                                   Thumbprint);
                    result = client.RequestPaymentsSigned(request);
                }

                client.Close();
                return result;
            }
        }

        /// <summary>
        /// Starts a charges request for several payer identifiers and returns the service's integer
        /// result unchanged; exceptions are not caught.
        /// </summary>
        private int RequestChargesSMEV(List<string> payerIdentifiers)
        {
            using (var unitB = new UnitOfWork(false))
            {
                string smevServiceAddress = string.Empty;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                {
                    smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                }
                else
                {
                    smevServiceAddress = Current.AddressSmevService;
                }
                var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);
                var result = client.RequestChargesOnListIdentifire(payerIdentifiers);

                client.Close();
                return result;
            }
        }
        
        /// <summary>
        /// Single-identifier form of the charges request. It calls RequestCharges and, like the
        /// list form, returns its result without interpreting it.
        /// </summary>
        private int RequestChargesSMEV(string payerIdentifier)
        {
            using (var unitB = new UnitOfWork(false))
            {
                string smevServiceAddress = string.Empty;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                {
                    smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                }
                else
                {
                    smevServiceAddress = Current.AddressSmevService;
                }
                var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);
                var result = client.RequestCharges(payerIdentifier);

                client.Close();
                return result;
            }
        }
        
        /// <summary>
        /// Shortcut that asks for the info without a session id, which selects the plain
        /// GetGisGmpInfo call below.
        /// </summary>
        public SMEVServiceGISGMPInfo GetGisGmpInfo()
        {
            return this.GetGisGmpInfoWithSession(null);
        }

        /// <summary>
        /// Goes through the shared cached client rather than a fresh one. It checks the service
        /// version first and raises an ApplicationException with the ResultText from
        /// CheckServiceVersion when that check fails, before any service call is made.
        /// </summary>
        public SMEVServiceGISGMPInfo GetGisGmpInfoWithSession(long? netMachineId)
        {
            // The new instance is replaced by the out argument of CheckServiceVersion, whose
            // ResultText becomes the exception message.
            var q = new SMEVQuestion();
            if (!CheckServiceVersion(out q))
            {
                throw new ApplicationException(q.ResultText);
            }

            SMEVServiceGISGMPInfo result;

            // A null id selects the operation without session data; a value makes the service
            // report the session for that login attempt.
            if (!netMachineId.HasValue)
            {
                result = smevServiceClient.GetGisGmpInfo();
            }
            else
            {
                result = smevServiceClient.GetGisGmpInfoWithSession(netMachineId);
            }
            
            // Closing the cached client makes the next read of smevServiceClient create a new one.
            smevServiceClient.Close();

            return result;
        }

        /// <summary>
        /// Sends a final status for an EPGU request through SMEV 3 and returns the service's string
        /// result. Any failure, including a failed address lookup, is rethrown as an
        /// ApplicationException with a fixed message, and the original exception is kept as the
        /// inner exception.
        /// </summary>
        public string SetStatusEPGUSmev3(string pguId, string inspectorName, string comment, DateTime statusDate, long statusCode, int inspectorateCode)
        {
            try
            {
                using (var unitB = new UnitOfWork(false))
                {
                    string smevServiceAddress = string.Empty;
                    if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    {
                        smevServiceAddress = new RegionOptionDAO(unitB).Get(68).ValueData;
                    }
                    else
                    {
                        smevServiceAddress = Current.AddressSmevService;
                    }
                    var client = new SMEVServiceClient(_nameEndPoint, smevServiceAddress);


                    // The arguments are forwarded in the same order they were received; statusDate
                    // and the codes are not checked here.
                    var result = client.SetStatusEPGUSmev3(pguId, inspectorName, comment, statusDate, statusCode, inspectorateCode);

                    client.Close();
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка на SMEVAgent при отправке финального статуса в СМЭВ 3.", ex);
            }
        }

    }
}
