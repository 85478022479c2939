/*
 * Part of the agent that passes requests for the SMEV exchange service on to an SMEVServiceClient.
 * Most methods first resolve the service address, taking the current context's address or, if that
 * is blank, the region option, and then delegate a single call. FsspRequestMainCancel goes
 * further. It checks the request, stores the cancellation model in a unit of work, has the service
 * build and parse the query, signs and sends a zip, and then commits the new status and message
 * id. GetDocumentByStatus builds an XML list of attached documents and hands it to SMEVHelper to
 * be zipped with the signer's thumbprint.
 */
using IS.GTNExpert.DAL.AdministrativeViolation;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;
using IS.GTNExpert.DAL.NSI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using IS.Core.Data;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts.AR;
using IS.GTNExpert.Core.Data.Consts.NSI;
using IS.GTNExpert.Core.Data.FSSPService;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.SMEV
{
  public partial class SMEVAgent
  {
    /// <summary>
    /// Отправляет в ФССП заявление на отзыв ИД или об изменении задолженности
    /// </summary>
    public long FsspRequestMainCancel(string query, FSSPRequestServiceCancel model, long FSSPRequestService_Id, long inspector_Id, int typeQuery)
    {
      // One unit of work backs every DAO below, so the final SaveChanges commits the added
      // cancellation model together with the status change on its request.
      using (UnitOfWork uow = new UnitOfWork())
      {
        DateTime now = DateTime.Now;
        string addressSMEV = string.Empty;
        // A blank context address falls back to the region option, so a region without an override
        // still reaches its configured SMEV service.
        if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
        {
          addressSMEV = new RegionOptionDAO(uow).Get(RegionOptionId.AddressSmevService).ValueData;
        }
        else
        {
          addressSMEV = Current.AddressSmevService;
        }

        SMEVServiceClient smevServiceClient = new SMEVServiceClient(_nameEndPoint, addressSMEV);
        Guid newSessionGuid = Guid.NewGuid();
        // The XML inside the zip is named "piev_" plus a new GUID plus ".xml", so each call gets
        // its own name; fileName without the extension is passed to the send call.
        string fileName = "piev_" + newSessionGuid;
        string fileExtension = ".xml";
        string xmlFileName = fileName + fileExtension;
        AdministrativeViolationDAO obj = new AdministrativeViolationDAO(uow);
        FSSPRequestServiceCancelDAO requestServiceCancelDAO = new FSSPRequestServiceCancelDAO(uow);
        // A request that already has a cancellation issued is rejected before anything is added or
        // sent.
        if (requestServiceCancelDAO.IsIssueCancel(FSSPRequestService_Id) == true)
        {
          throw new ApplicationException(ErrorMessages.IsIssueCancel);
        }
        else
        {
          FSSPRequestService fsspRequestService = new FSSPRequestServiceDAO(uow).GetById(FSSPRequestService_Id);
          FSSPRequestServiceReciepient recepient = null;
          // The recipient is looked up by the request's own FSSP code, and then by the
          // inspectorate's territory FSSP code if that finds nothing; if both miss, the method
          // throws.
          if (fsspRequestService.CodeFssp != null)
          {
            recepient = new FSSPRequestServiceReciepientDAO(uow).GetByCode(fsspRequestService.CodeFssp);
          }
          if (recepient == null)
          {
            recepient =
              new FSSPRequestServiceReciepientDAO(uow).GetByCode(
                fsspRequestService.Inspector.Inspectorate.TerritoryFSSPCode);
          }

          if (recepient == null)
          {
            throw new Exception(ErrorMessages.FSSPReciept);
          }

          FSSPRequestServiceDAO fsspRequestServiceDAO = new FSSPRequestServiceDAO(uow);
          // The request is read again through the same unit of work, so the status set on
          // model.FSSPRequestService later is tracked and saved by SaveChanges.
          model.FSSPRequestService = fsspRequestServiceDAO.GetById(FSSPRequestService_Id);

          string numRequest = model.FSSPRequestService.DocumentNumber;
          string uidDocument = "";
          string regionCode = model.FSSPRequestService.CodeFssp;
          // A blank FSSP code on the request takes the recipient's CodeVKSP as the region code
          // sent with the message.
          if (string.IsNullOrWhiteSpace(regionCode))
          {
            regionCode = recepient.CodeVKSP;
          }
          string deloNum = model.DeloNum;

          model.Inspector = new InspectorDAO(uow).GetById(inspector_Id);

          // The model is added before Validate, so the validation results include this pending
          // entity; a failure throws, and nothing is saved because SaveChanges is never reached.
          requestServiceCancelDAO.Add(model);

          List<DbEntityValidationResult> validateList = requestServiceCancelDAO.Validate().ToList();

          // Only the first validation result is turned into a message; if the helper returns a
          // blank text, a fixed text is thrown instead.
          if (validateList.Count > 0 && validateList[0].ValidationErrors.Count > 0)
          {
            string message =
              new IS.GTNExpert.DAL.Common.EntityErrorHelper().GetErrorText(validateList.First(),
                                                                           model);
            throw new Exception(!string.IsNullOrWhiteSpace(message)
                                  ? message
                                  : "Отсутствует тест проверки модели.");
          }


          // The service builds the query text from the stored request, the current inspector and
          // the cancellation fields; the query argument passed in is overwritten here.
          query = smevServiceClient.FSSPRequestCancel(FSSPRequestService_Id, Current.Inspector_Id, model.TextCancel,
                                                      model.TextShortCancel, typeQuery, model.SumNew, model.DatePay);

          // The region's format parser writes the values it reads from the query back into model
          // through ref, so the checks below test the parsed values.
          FSSPMainBodyFormatFactory.GetFSSPFormatCancel(Current.RegionCode).GetFsspRequestServiceCancelFromStringQuery(query, ref model, typeQuery);

          // A refusal (I_REQ_SPI_REFUSE) needs both cancel texts, and a debt change
          // (I_OP_CS_NOTECALL_ENDDBT) needs both the new sum and the payment date; any other type
          // throws. These checks run after the service call above and before signing.
          if (typeQuery == FSSPRequestServiceCancelTypeConsts.I_REQ_SPI_REFUSE)
          {
            if (string.IsNullOrWhiteSpace(model.TextCancel) || string.IsNullOrWhiteSpace(model.TextShortCancel))
            {
              throw new Exception("Поля \"Текст документа\" и \"Краткое содержание документа\" обязательны для заполнения при отмене ИД.");
            }
          }
          else if (typeQuery == FSSPRequestServiceCancelTypeConsts.I_OP_CS_NOTECALL_ENDDBT)
          { 
            if (model.SumNew == null || model.DatePay == null)
            {
              throw new Exception("Поля \"Сумма остатка задолжности задолженности\" и \"Дата фактического изменения задолженности\" обязательны для заполнения при оплате ИД.");
            }
          }
          else
          {
            throw new Exception("Неизвестный тип отмены ИД.");
          }

          // The query is signed and packed into a zip under the xmlFileName built earlier, and the
          // returned bytes are what gets sent.
          byte[] zipFile = smevServiceClient.GetSingZip(query, xmlFileName);

          // The send returns the SMEV message id, which is stored on the model below so the reply
          // can be matched to this cancellation.
          string messageID = smevServiceClient.FSSPRequestMainCancel(zipFile, fileName, "ИД_ОТМЕНА", numRequest, uidDocument,
                                                    regionCode, deloNum, model.ExternalKey,
                          typeQuery , inspector_Id);

          // The request status becomes CancelProcessing for a refusal or PaingProcessing for a
          // debt change; other types never get here because of the check above.
          if (typeQuery == FSSPRequestServiceCancelTypeConsts.I_REQ_SPI_REFUSE)
          {
            model.FSSPRequestService.StatusType = FSSPRequestServiceConsts.CancelProcessing;
          }
          else if (typeQuery == FSSPRequestServiceCancelTypeConsts.I_OP_CS_NOTECALL_ENDDBT)
          {
            model.FSSPRequestService.StatusType = FSSPRequestServiceConsts.PaingProcessing; 
          }
          
          model.MessageId = messageID;

          uow.SaveChanges();

          // The result is a constant 0; callers learn of failure only through exceptions.
          return 0;
        }
      }
    }



    /// <summary>MIME-типы файлов документа по расширению без точки</summary>
    private static readonly Dictionary<string, string> mimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
      { "pdf", "application/pdf" }, { "xml", "application/xml" }, { "zip", "application/zip" }, { "txt", "text/plain" },
      { "doc", "application/msword" }, { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
      { "xls", "application/vnd.ms-excel" }, { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
      { "rtf", "application/rtf" }, { "odt", "application/vnd.oasis.opendocument.text" }, { "jpg", "image/jpeg" },
      { "jpeg", "image/jpeg" }, { "png", "image/png" }, { "tif", "image/tiff" }, { "tiff", "image/tiff" },
      { "sig", "application/octet-stream" }
    };

    /// <summary>Получить файл со статусом документа</summary>
    public byte[] GetDocumentByStatus(EPGUStatementStatusFile file, bool isSgn, out string requestCode)
    {
      try
      {
        // The counter numbers the documents in order: the main file is 1, the signature is 2, and
        // the annotation is 3 when isSgn is set or 2 when it is not.
        int i = 1;
        string filename = file.Name;
        byte[] xmlArray = new byte[0];

        string docType = string.Empty;

        string filetype = filename;
        // The extension is the text after the last dot, for example "act.PDF" gives "PDF", which
        // the case-insensitive mimeTypes table maps to "application/pdf". With no dot, LastIndexOf
        // returns -1, so the whole file name is used.
        var ext = filetype.Substring(filetype.LastIndexOf('.') + 1,
                                     filetype.Length - filetype.LastIndexOf('.') - 1);
        string docDescription = "Уведомление в ходе рассмотрения оказании услуги";
        string signDescription = "Подпись_Уведомление в ходе рассмотрения оказании услуги";
        XDocument doc = new XDocument();

        // The root declares the rev prefix and MessageData declares the req prefix. Some children
        // are created in these namespaces and others (CodeDocument, Number, description) have
        // none, so the XML layout depends on each element's own XName.
        XNamespace revNs = "http://smev.gosuslugi.ru/rev120315";
        XNamespace reqNs = "http://smev.gosuslugi.ru/req120315";

        // корневой элемент
        XElement RootElement = new XElement("registerApplicaton",
                                            new XAttribute(XNamespace.Xmlns + "rev", revNs));

        // Создаем элемент MessageData
        XElement MessageData = new XElement("MessageData",
                                            new XAttribute(XNamespace.Xmlns + "req", reqNs));

        // Создаем элемент AppliedDocuments
        XElement AppliedDocuments =
          new XElement(XName.Get("AppliedDocuments", reqNs.ToString()));


        // Создаем элемент AppliedDocument
        XElement AppliedDocument =
          new XElement(XName.Get("AppliedDocument", revNs.ToString()));

        // Создаем элемент CodeDocument
        XElement CodeDocument = new XElement("CodeDocument", "notification_refusal_accept_documents");

        // Name and URL both carry the bare file name; the signature and annotation entries append
        // ".sig" and ".annotation.sig" to it.
        XElement Name =
          new XElement(XName.Get("Name", revNs.ToString()), filename);

        XElement Number =
          new XElement("Number", i++);

        XElement URL =
          new XElement(XName.Get("URL", revNs.ToString()), filename);

        // An extension missing from the table leaves docType at its initial value, so Type is
        // written without a MIME type.
        if (mimeTypes.ContainsKey(ext))
        {
          docType = mimeTypes[ext];
        }

        XElement Type =
          new XElement(XName.Get("Type", revNs.ToString()), docType);

        XElement description =
          new XElement("description", docDescription);

        AppliedDocument.Add(CodeDocument);
        AppliedDocument.Add(Name);
        AppliedDocument.Add(Number);
        AppliedDocument.Add(URL);
        AppliedDocument.Add(Type);
        AppliedDocument.Add(description);

        // встраиваем в AppliedDocuments
        AppliedDocuments.Add(AppliedDocument);

        // With isSgn set, a second entry describes the detached signature file as
        // application/octet-stream.
        if (isSgn)
        {

          XElement AppliedDocumentSign =
            new XElement(XName.Get("AppliedDocument", revNs.ToString()));

          // Создаем элемент CodeDocument
          XElement CodeDocumentSign = new XElement("CodeDocument", "notification_refusal_accept_documents");

          XElement NameSign =
            new XElement(XName.Get("Name", revNs.ToString()), filename + ".sig");

          XElement NumberSign =
            new XElement("Number", i++);

          XElement URLSign =
            new XElement(XName.Get("URL", revNs.ToString()), filename + ".sig");

          XElement TypeSign =
            new XElement(XName.Get("Type", revNs.ToString()), "application/octet-stream");

          XElement descriptionSign =
            new XElement("description", signDescription);

          AppliedDocumentSign.Add(CodeDocumentSign);
          AppliedDocumentSign.Add(NameSign);
          AppliedDocumentSign.Add(NumberSign);
          AppliedDocumentSign.Add(URLSign);
          AppliedDocumentSign.Add(TypeSign);
          AppliedDocumentSign.Add(descriptionSign);

          AppliedDocuments.Add(AppliedDocumentSign);
        }

        // An annotation on the file adds one more entry for its employee signature, named with the
        // ".annotation.sig" suffix.
        if (file.Annotation != null)
        {
          XElement AppliedDocumentAnnotation =
            new XElement(XName.Get("AppliedDocument", revNs.ToString()));

          // Создаем элемент CodeDocument
          XElement CodeDocumentAnnotation = new XElement("CodeDocument", "notification_refusal_accept_documents");

          XElement NameAnnotation =
            new XElement(XName.Get("Name", revNs.ToString()), filename + ".annotation.sig");

          XElement NumberAnnotation =
            new XElement("Number", i++);

          XElement URLAnnotation =
            new XElement(XName.Get("URL", revNs.ToString()), filename + ".annotation.sig");

          XElement TypeAnnotation =
            new XElement(XName.Get("Type", revNs.ToString()), "application/octet-stream");

          XElement descriptionAnnotation =
            new XElement("description", "Подпись сотрудника_Уведомление об отказе в оказании услуги");

          AppliedDocumentAnnotation.Add(CodeDocumentAnnotation);
          AppliedDocumentAnnotation.Add(NameAnnotation);
          AppliedDocumentAnnotation.Add(NumberAnnotation);
          AppliedDocumentAnnotation.Add(URLAnnotation);
          AppliedDocumentAnnotation.Add(TypeAnnotation);
          AppliedDocumentAnnotation.Add(descriptionAnnotation);

          AppliedDocuments.Add(AppliedDocumentAnnotation);
        }

        // встраиваем в MessageData
        MessageData.Add(AppliedDocuments);

        // встраиваем в корень
        RootElement.Add(MessageData);

        // Добавляем элемент в документ
        doc.Add(RootElement);

        // The XML declaration is left out and the text is written as UTF-8, so the bytes start
        // directly with the root element.
        XmlWriterSettings xws = new XmlWriterSettings();
        xws.OmitXmlDeclaration = true;
        xws.Encoding = Encoding.UTF8;

        using (MemoryStream ms = new MemoryStream())
        {
          using (XmlWriter xw = XmlWriter.Create(ms, xws))
          {
            // The writer is flushed before ms.ToArray, so all buffered output is in the stream
            // when the bytes are copied.
            doc.WriteTo(xw);
            xw.Flush();
            xmlArray = ms.ToArray();
          }
        }

        // The XML bytes become the document list in a zip that SMEVHelper builds around the file,
        // and SMEVHelper also returns the request code.
        return SMEVHelper.CreateZipFileWithSigner(file, xmlArray, isSgn, Thumbprint, false, out requestCode, true);
      }
      catch (Exception ex)
      {
        // Any failure, including one from the zip step, is rethrown as an ApplicationException
        // whose text carries the full message chain; the original exception is not kept as an
        // inner exception.
        throw new ApplicationException("Произошла ошибка при формировании xml документа."
                                       + Environment.NewLine + ex.GetFullMessage()
          );
      }
    }

    /// <summary>
    /// Отправляет документ в ЕРП
    /// </summary>
    public string ERPRequest(long revisionId, long inspectorId, bool isCorrection)
    {
      // The unit of work here only serves the region option lookup for the address; the send
      // itself runs on the service side.
      using (UnitOfWork uow = new UnitOfWork())
      {
        string addressSMEV = string.Empty;
        if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
        {
          addressSMEV = new RegionOptionDAO(uow).Get(RegionOptionId.AddressSmevService).ValueData;
        }
        else
        {
          addressSMEV = Current.AddressSmevService;
        }

        SMEVServiceClient smevServiceClient = new SMEVServiceClient(_nameEndPoint, addressSMEV);
        // The result string from the service is returned unchanged; isCorrection is passed through
        // to mark a correction of an earlier send.
        return smevServiceClient.SendRevisionToERP(revisionId, inspectorId, isCorrection);
      }
    }

    /// <summary>
    /// Отправляет в СМЭВ запрос на комполектность входящих заявлений
    /// </summary>
    /// <param name="url">Ссылка на ответ</param>
    public int Smev29Request(string url)
    {
      using (UnitOfWork uow = new UnitOfWork())
      {
        string addressSMEV = string.Empty;
        if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
        {
          addressSMEV = new RegionOptionDAO(uow).Get(RegionOptionId.AddressSmevService).ValueData;
        }
        else
        {
          addressSMEV = Current.AddressSmevService;
        }

        SMEVServiceClient smevServiceClient = new SMEVServiceClient(_nameEndPoint, addressSMEV);
        // The service's integer result for the completeness request is returned as is.
        return smevServiceClient.Smev29Request(url);
      }
    }

    /// <summary>
    /// Отправляте в СМЭВ статус комплектности входящих заявлений
    /// </summary>
    /// <param name="url">ссылка для отправки</param>
    /// <param name="pguId">ID в ПГУ</param>
    /// <param name="statusCode">код статуса 1 - заявление комплектено, 0 - нет</param>
    /// <param name="note">Текс замечаний, на основании которых заявление не прошло комплектность</param>
    /// <param name="inspectorName">ФИО сотрудника</param>
    /// <param name="inspectorPost">должность сотрудника</param>
    /// <param name="isFinal">Итоговый флаг</param>
    /// <param name="inspectorateCode">код ТО</param>
    public void Smev29SendStatus(string url, string pguId, long statusCode, string note, string inspectorName, string inspectorPost, bool isFinal, int inspectorateCode)
    {
      using (UnitOfWork uow = new UnitOfWork())
      {
        string addressSMEV = string.Empty;
        if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
        {
          addressSMEV = new RegionOptionDAO(uow).Get(RegionOptionId.AddressSmevService).ValueData;
        }
        else
        {
          addressSMEV = Current.AddressSmevService;
        }

        SMEVServiceClient smevServiceClient = new SMEVServiceClient(_nameEndPoint, addressSMEV);
        // Nothing is returned; any failure in the service call reaches the caller as an exception.
        smevServiceClient.Smev29SendStatus(url, pguId, statusCode, note, inspectorName, inspectorPost, isFinal, inspectorateCode);
      }
    }

    /// <summary>
    /// Отправка ФНС
    /// </summary>
    public void SendFNS(string fileName, byte[] byteArray, byte[] byteArrayError, long inspectorId, bool isYear)
    {
      try
      {
        using (UnitOfWork uow = new UnitOfWork())
        {
          // This path uses GetSMEVServiceClient instead of resolving the address inline, and
          // closes the client after the single send.
          var smevClient = GetSMEVServiceClient();
          smevClient.SendFns(fileName, byteArray, byteArrayError, inspectorId, isYear);
          smevClient.Close();
        }
      }
      catch (Exception e)
      {
        // The original exception is kept as the inner exception of the ApplicationException.
        throw new ApplicationException("Ошибка на SMEVAgent при отправке сведений в ФНС СМЭВ 3.", e);
      }
    }

    public void SendGasu(long epguServiceGroup_Id)
    {
      try
      {
        using (UnitOfWork uow = new UnitOfWork())
        {
          string addressSMEV = string.Empty;
          if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
          {
            addressSMEV = new RegionOptionDAO(uow).Get(RegionOptionId.AddressSmevService).ValueData;
          }
          else
          {
            addressSMEV = Current.AddressSmevService;
          }

          SMEVServiceClient smevServiceClient = new SMEVServiceClient(_nameEndPoint, addressSMEV);
          // The service publishes the given EPGU service group to GASU; any failure is rethrown
          // below as a plain Exception carrying only the full message text.
          smevServiceClient.PublishGasu(epguServiceGroup_Id);
        }
      }
      catch (Exception ex)
      {
        throw new Exception("Ошибка при отправке в ГАСУ на SmevAgent: " + ex.GetFullMessage() + ".");
      }
    }

    public string SudirGetAuthorizationUrl(string redirectUri)
    {
      // The SUDIR calls use the agent's smevServiceClient field rather than building a client for
      // each call.
      return smevServiceClient.SudirGetAuthorizationUrl(redirectUri);
    }

    public Inspector SudirAuthorizeInspector(string code, string redirectUri)
    {
      return smevServiceClient.SudirAuthorizeInspector(code, redirectUri);
    }

    public int SendOdopmData()
    {
      // The count or status returned by the service is passed straight to the caller.
      return smevServiceClient.SendOdopmData();
    }

    /// <summary>
    /// Метод формирует статус сообщения и отправляет его в СМЭВ с помощью сервиса SetStatus
    /// </summary>
    /// <param name="pguId">Идентификатор в ПГУ</param>
    /// <param name="statusDate">Дата перевода заявления в статус</param>
    /// <param name="statusCode">Код статуса заявления</param>
    /// <param name="statusName">Название статуса заявления</param>
    /// <param name="reasonCode">Код событий статуса</param>
    public void SmevSetStatusMQ(string pguId, DateTime statusDate, int statusCode, string statusName, int? reasonCode, string note, long? inspectorId)
    {
      using (UnitOfWork uow = new UnitOfWork())
      {
        string addressSMEV = string.Empty;
        if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
        {
          addressSMEV = new RegionOptionDAO(uow).Get(RegionOptionId.AddressSmevService).ValueData;
        }
        else
        {
          addressSMEV = Current.AddressSmevService;
        }

        SMEVServiceClient smevServiceClient = new SMEVServiceClient(_nameEndPoint, addressSMEV);
        // All status fields, including the optional reason code, note and inspector, go to the
        // service unchanged; building and sending the message happen there.
        smevServiceClient.SetStatusMQ(pguId, statusDate, statusCode, statusName, reasonCode, note, inspectorId);
      }
    }

    /// <summary>
    /// Метод формирует сообщения с идентификаторами заявлений, для которых необходимо отправить статусы в СМЭВ, позже отправляет каждое из сообщение из списка на клиент в службу обмена СМЭВ
    /// </summary>
    public int SmevSendStatements(DateTime fromDate)
    {
      using (UnitOfWork uow = new UnitOfWork())
      {
        string addressSMEV = string.Empty;
        if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
        {
          addressSMEV = new RegionOptionDAO(uow).Get(RegionOptionId.AddressSmevService).ValueData;
        }
        else
        {
          addressSMEV = Current.AddressSmevService;
        }

        SMEVServiceClient smevServiceClient = new SMEVServiceClient(_nameEndPoint, addressSMEV);
        // Statements from fromDate onward are collected and sent by the service, and its integer
        // result is returned.
        return smevServiceClient.SendStatements(fromDate);
      }
    }

    /// <summary>
    /// Метод формирует статус сообщения и отправляет его в СМЭВ с помощью сервиса SetStatus
    /// </summary>
    public void SmevSetStatusAttractionMQ(string pguId, DateTime statusDate, int statusCode, string statusName, int? reasonCode, string note, long? inspectorId)
    {
      using (UnitOfWork uow = new UnitOfWork())
      {
        string addressSMEV = string.Empty;
        if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
        {
          addressSMEV = new RegionOptionDAO(uow).Get(RegionOptionId.AddressSmevService).ValueData;
        }
        else
        {
          addressSMEV = Current.AddressSmevService;
        }

        SMEVServiceClient smevServiceClient = new SMEVServiceClient(_nameEndPoint, addressSMEV);
        // Same address resolution and pass-through as SmevSetStatusMQ, but calls the service's
        // attraction variant.
        smevServiceClient.SetStatusAttractionMQ(pguId, statusDate, statusCode, statusName, reasonCode, note, inspectorId);
      }
    }

    /// <summary>
    /// Returns true only when the stored session id for this agent's netMachineId and the given id
    /// both exist and are equal; support users skip the check entirely.
    /// </summary>
    private bool CheckSessionId(Guid? infoSessionId, UnitOfWork uow)
    {
      //для суппорта
      if (Current.IsSupport) return true;
      //проверяем реальный id
      Guid? id = new NetMachineDAO(uow).GetSessionId(netMachineId);
      // A null on either side gives false, so a machine with no recorded session never passes.
      return id.HasValue && infoSessionId.HasValue && id.Equals(infoSessionId);
    }

    public bool SendSMSStatusMessage(EPGUStatementStatusForSMSDTO dto)
    {
        using (UnitOfWork uow = new UnitOfWork())
        {
            string addressSMEV = string.Empty;
            if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
            {
                addressSMEV = new RegionOptionDAO(uow).Get(RegionOptionId.AddressSmevService).ValueData;
            }
            else
            {
                addressSMEV = Current.AddressSmevService;
            }

            SMEVServiceClient smevServiceClient = new SMEVServiceClient(_nameEndPoint, addressSMEV);
            // The service's boolean result for the SMS status message is returned unchanged.
            return smevServiceClient.SendSMSStatusMessage(dto);
        }
    }

    public void SendPdfAnnotations(string pguId, List<EPGUPhotocopy> list)
    {
        // The client from GetSMEVServiceClient sends the photocopy annotations for the given PGU
        // id; unlike SendFNS, this method does not close it.
        var smevClient = GetSMEVServiceClient();
        smevClient.SendAnnotation(list, pguId);
    }
  }
}
