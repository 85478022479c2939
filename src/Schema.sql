-- Schema of GTNExpertContext (table of entity X is XSet, columns = property names) for SQLite.
-- DATETIME values are text as System.Data.SQLite writes them: 'yyyy-MM-dd HH:mm:ss.FFFFFFF'.
CREATE TABLE InspectorateSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, Code INT NOT NULL, Name TEXT, LongPrintName TEXT,
    INN TEXT, KPP TEXT, OGRN TEXT, PhoneNumber TEXT, Email TEXT, TerritoryFSSPCode TEXT);
CREATE TABLE InspectorSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, Inspectorate_Id INTEGER);
CREATE TABLE OKATOSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, Code TEXT, Inspectorate_Id INTEGER);
CREATE TABLE SMEVQuestionSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, Type TEXT, QueryDate DATETIME NOT NULL, Question TEXT,
    QueryXML TEXT, SMEVIdentifire TEXT, GisGmpID TEXT, PguId TEXT, IsGotResult BIT NOT NULL, IsShowed BIT NOT NULL,
    ResultText TEXT, ShortResultText TEXT, ResultXml TEXT, Person_Id INTEGER, Operation_Id INTEGER, Revision_Id INTEGER,
    Inspector_Id INTEGER);
CREATE TABLE SmevLogSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, Url TEXT, Type TEXT, DateQuery DATETIME);
CREATE TABLE RegionOptionSet (Id INTEGER PRIMARY KEY, ValueData TEXT);
CREATE TABLE OptionSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, Inspectorate_Id INTEGER, OptionType_Id INTEGER NOT NULL, ValueData TEXT);
CREATE TABLE NetMachineSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, MachineName TEXT, NetNumber TEXT, Inspector_Id INTEGER,
    SessionId UNIQUEIDENTIFIER);
CREATE TABLE GISGMPChargeSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, PguId TEXT, SupplierBillID TEXT, IsSended BIT NOT NULL, PackageId TEXT,
    PackageDate DATETIME, ChangeDate DATETIME, ErrorText TEXT);
CREATE TABLE GISGMPRefundSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, IsSended BIT NOT NULL, PackageId TEXT, ErrorText TEXT);
CREATE TABLE GISGMPPaymentSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, PayerIdentifier TEXT, SupplierBillID TEXT,
    PaymentDate DATETIME, Amount DECIMAL);
CREATE TABLE GISGMPQuittanceSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, PayerIdentifier TEXT, SupplierBillID TEXT,
    CreationDate DATETIME, Balance DECIMAL);
CREATE TABLE GISGMPServiceCatalogSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, Code TEXT, Name TEXT);
CREATE TABLE GEPSTemplateSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, Mnemonic TEXT);
CREATE TABLE GEPSTemplateParamSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, GEPSTemplate_Id INTEGER);
CREATE TABLE GEPSMessageSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, GEPSTemplate_Id INTEGER, GEPSAdapterType_Id INTEGER,
    SendType INT, Params TEXT, Identifier TEXT, ObjectKey TEXT, Person_Id INTEGER, MessageDate DATETIME, StatusDate DATETIME,
    GEPSStatus INT, ResultText TEXT, SmsMessage_Id INTEGER, SMEVQuestion_Id INTEGER);
CREATE TABLE SmsMessageSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, Identifier TEXT, Status INT NOT NULL,
    MessageDate DATETIME NOT NULL, StatusDate DATETIME);
CREATE TABLE QueryCarByOwnerSet (Id INTEGER PRIMARY KEY AUTOINCREMENT);
CREATE TABLE QueryCarByOwnerCarSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, QueryCarByOwner_Id INTEGER);
CREATE TABLE AdministrationViolationDecisionSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, IsMovedToFSSP BIT NOT NULL,
    FSSPTransferDate DATETIME);
CREATE TABLE AdmViolationSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, AdministrationViolationDecision_Id INTEGER);
CREATE TABLE PunishmentTypeSet (Id INTEGER PRIMARY KEY AUTOINCREMENT);
CREATE TABLE PersonViewSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, PersonType INT NOT NULL, Name TEXT);
CREATE TABLE FSSPRequestServiceSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, CodeFssp TEXT, DocumentNumber TEXT,
    ExternalKey TEXT, MessageId TEXT, SendDate DATETIME, StatusType INT NOT NULL, AdministrativeViolationDecision_Id INTEGER,
    Inspector_Id INTEGER);
CREATE TABLE FSSPRequestServiceCancelSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, DeloNum TEXT, ExternalKey TEXT,
    MessageId TEXT, TextCancel TEXT, TextShortCancel TEXT, SumNew DECIMAL(18,2), DatePay DATETIME,
    FSSPRequestService_Id INTEGER, Inspector_Id INTEGER);
CREATE TABLE FSSPRequestServiceReciepientSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, Code TEXT, CodeVKSP TEXT);
CREATE TABLE EPGUStatementStatusFileSet (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, Data BLOB, Annotation BLOB);

-- SMEV questions with the inspector's inspectorate; MaxResponseDate is the question's date.
CREATE VIEW vwSMEVQuery AS
SELECT s.Id, s.QueryDate, s.IsGotResult, s.IsShowed, s.Person_Id, s.Inspector_Id, ins.Inspectorate_Id,
       i.Code AS CodeInspectorate, s.QueryDate AS MaxResponseDate
FROM SMEVQuestionSet s
LEFT JOIN InspectorSet ins ON ins.Id = s.Inspector_Id
LEFT JOIN InspectorateSet i ON i.Id = ins.Inspectorate_Id;

-- One row per SMEV question of a person: the rows fnGetLastSMEVResult(inspectorateId, begin, end) chooses from
-- (per person the latest question, by QueryDate then Id, with Inspectorate_Id = inspectorateId unless NULL and
-- QueryDate BETWEEN begin AND end).
CREATE VIEW vwLastSMEVResult AS
SELECT s.Id, s.Person_Id, s.Type, s.IsGotResult, s.ShortResultText, i.Code AS CodeInspectorate,
       s.QueryDate AS MaxResponseDate, ins.Inspectorate_Id, s.QueryDate
FROM SMEVQuestionSet s
LEFT JOIN InspectorSet ins ON ins.Id = s.Inspector_Id
LEFT JOIN InspectorateSet i ON i.Id = ins.Inspectorate_Id
WHERE s.Person_Id IS NOT NULL;

CREATE VIEW vwGEPSMessage AS SELECT Id, MessageDate, StatusDate FROM GEPSMessageSet;

CREATE VIEW vwSmsMessage AS SELECT Id, MessageDate, StatusDate FROM SmsMessageSet;
