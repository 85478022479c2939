/*
 * Stores and reads records of outgoing requests to external government services, with their queue
 * status, reply XML and display flags, over the entity set and the vwSMEVQuery view. Methods
 * either use the injected unit of work or open their own UnitOfWork: CreateSmevQuestion and
 * SaveSmevQuestion write a new unanswered record, RefreshResult later asks SMEVAgent for replies
 * to pending tax-service requests, and SetShowed/SetShowedById mark answered ones as seen. Several
 * lookups choose a request type string from region option values, so the same enum can map to
 * different stored types depending on configuration.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using IS.Core.Data;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts;
using IS.GTNExpert.Core.Data.Consts.SMEV;
using IS.GTNExpert.Core.Data.Domain.SMEV;
using IS.GTNExpert.DAL.AdministrativeViolation;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.NSI;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;


namespace IS.GTNExpert.DAL.SMEV
{
    public class SMEVQuestionDAO : AbstractDAO<SMEVQuestion>
    {
        public SMEVQuestionDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Base query for the entity lookups below, with the Inspector navigation loaded eagerly;
        /// methods that use DbSet directly return entities without it.
        /// </summary>
        protected override IQueryable<SMEVQuestion> DbSetView
        {
            get
            {
                return DbSet.Include(x => x.Inspector);
            }
        }

        public SMEVQuestion GetByIdentifier(string SMEVIdentifier)
        {
            // Returns null when no record has this identifier; if several match, the row returned
            // is whichever the store yields first, since no order is given.
            return DbSetView.Where(x => x.SMEVIdentifire == SMEVIdentifier).FirstOrDefault();
        }

        public SMEVQuestion GetByGisGmpId(string GisGmpId)
        {
            return DbSetView.Where(x => x.GisGmpID == GisGmpId).FirstOrDefault();
        }

        /// <summary>
        /// A null inspectorate id makes the first condition true for every row, so all
        /// inspectorates are returned; BETWEEN includes both bounds. When
        /// IsOnlyCurrentInspectorsQueries is true the extra Inspector_Id filter applies as well.
        /// </summary>
        public List<SMEVQueryView> GetAll(long? inspectorare_Id, DateTime beginDate, DateTime endDate, bool IsOnlyCurrentInspectorsQueries, long? inspector_Id)
        {
		    if (!IsOnlyCurrentInspectorsQueries)
                return _unitOfWork.ExecuteQuery<SMEVQueryView>(@"SELECT * FROM [vwSMEVQuery] WHERE ({0} is NULL OR Inspectorate_Id = {0}) AND QueryDate BETWEEN {1} AND {2} ORDER BY CodeInspectorate ASC,MaxResponseDate DESC", inspectorare_Id, beginDate, endDate).ToList();
            else
                return _unitOfWork.ExecuteQuery<SMEVQueryView>(@"SELECT * FROM [vwSMEVQuery] WHERE ({0} is NULL OR Inspectorate_Id = {0}) AND QueryDate BETWEEN {1} AND {2} AND Inspector_Id={3} ORDER BY CodeInspectorate ASC,MaxResponseDate DESC", inspectorare_Id, beginDate, endDate, inspector_Id).ToList();
        }

        public SMEVQueryView GetByIdView(long id)
        {
            // Single throws if the view has no row or more than one row with this id.
            return _unitOfWork.ExecuteQuery<SMEVQueryView>(@"SELECT * FROM [vwSMEVQuery] WHERE id={0}", id).Single();
        }

        public void DeleteAutoGisGmpRequest(string type, bool isGotResult = true)
        {
            // Removes every row with exactly this type and flag in one statement, so with the
            // default it clears answered requests of that type.
            _unitOfWork.ExecuteCommand(@"DELETE FROM SMEVQuestionSet WHERE Type={0} AND IsGotResult = {1}", type, isGotResult);
        }

        /// <summary>
        /// Counts unanswered requests of one inspector whose type starts with the given prefix; a
        /// null type becomes an empty prefix, so LIKE '%' matches every type.
        /// </summary>
        public int GetCountQueryGisGmpRequest(string type, long? inspectorId, bool isNowDate = false)
        {
            if (!isNowDate)
                return _unitOfWork.ExecuteQuery<int>(@"SELECT COUNT(*) FROM SMEVQuestionSet WHERE Type like {0} + '%' AND IsGotResult = 0 AND Inspector_Id = {1}", type ?? String.Empty, inspectorId).First();
            else
            {
                // With isNowDate the count is further limited to requests made between
                // DateHelper.StartOfDay and DateHelper.EndOfDay of the current moment.
                DateTime beginDate = DateHelper.StartOfDay(DateTime.Now);
                DateTime endDate = DateHelper.EndOfDay(DateTime.Now);
                return _unitOfWork.ExecuteQuery<int>(@"SELECT COUNT(*) FROM SMEVQuestionSet WHERE Type like {0} + '%'  AND IsGotResult = 0 AND Inspector_Id = {1} AND QueryDate BETWEEN {2} AND {3}",
                                                     type ?? String.Empty, inspectorId, beginDate, endDate).First();
            }
        }

        public List<SMEVQuestion> GetAll(long person_Id)
        {
            return DbSetView.Where(x => x.Person_Id == person_Id).ToList();
        }

        public List<SMEVQuestion> GetAllWithoutItems()
        {
            return DbSet.ToList();
        }

        /// <summary>
        /// Maps the enum to a stored type string and returns the latest matching request. Instead
        /// of throwing it returns an unsaved SMEVQuestion whose ResultText holds the message for an
        /// unknown type or any exception, so callers must check ResultText, not just null; a null
        /// result still means no request of that type exists.
        /// </summary>
        public SMEVQuestion GetLastOnType(SMEVQuestionTypeEnum type, bool? IsUL, long? person_Id, long? operation_Id, string epguId, bool isEpgu, bool isOperation)
        {
            try
            {
                // Option 70 is loaded before the switch for every type although only the Gismgp
                // branch reads it, so a failure here turns any type into the error result.
                RegionOption option = new RegionOptionDAO(_unitOfWork).Get(70);
                switch (type)
                {
                    case SMEVQuestionTypeEnum.ЕГРЮЛ_ЕГРИП:
                        // IsUL must have a value for both ЕГРЮЛ cases; a null throws
                        // InvalidOperationException, which the catch below turns into the error
                        // result.
                        return GetLastOnType(IsUL.Value ? "ФНС/ЕГРЮЛ" : "ФНС/ЕГРИП", person_Id, operation_Id, epguId, isEpgu, isOperation);
                    case SMEVQuestionTypeEnum.ЕГРЮЛ_ЕГРИП_Full:
                        {
                            // Region option value "1" selects the type string ending in "(СМЭВ3)";
                            // any other value, including null, selects the older string. Options
                            // 161, 162, 163 and 164 follow the same pattern.
                            String version = new RegionOptionDAO(_unitOfWork).Get(161).ValueData;
                            if (version == "1")
                                return GetLastOnType(IsUL.Value ? "ФНС/ЕГРЮЛ (СМЭВ3)" : "ФНС/ЕГРИП (СМЭВ3)", person_Id, operation_Id, epguId, isEpgu, isOperation);
                            else
                                return GetLastOnType(IsUL.Value ? "ФНС/ЕГРЮЛПолные" : "ФНС/ЕГРИППолные", person_Id, operation_Id, epguId, isEpgu, isOperation);   
                        }
                    case SMEVQuestionTypeEnum.General_Prosecutor:
                        {
                            String version = new RegionOptionDAO(_unitOfWork).Get(162).ValueData; 
                            if (version == "1")
                                return GetLastOnType("МВД (СМЭВ3)", person_Id, operation_Id, epguId, isEpgu, isOperation);
                            else
                                return GetLastOnType("МВД", person_Id, operation_Id, epguId, isEpgu, isOperation);
                        }
                    case SMEVQuestionTypeEnum.Certification:
                        {
                            String version = new RegionOptionDAO(_unitOfWork).Get(163).ValueData; 
                            if (version == "1")
                                return GetLastOnType("РОСАККРЕДИТАЦИЯ/Сертификат (СМЭВ3)", person_Id, operation_Id, epguId, isEpgu, isOperation);
                            else
                                return GetLastOnType("РОСАККРЕДИТАЦИЯ/Сертификат", person_Id, operation_Id, epguId, isEpgu, isOperation);
                        }
                    case SMEVQuestionTypeEnum.Declaration:
                        {
                            // Declaration reads the same option 163 as Certification, so one
                            // setting switches both.
                            String version = new RegionOptionDAO(_unitOfWork).Get(163).ValueData; 
                            if (version == "1")
                                return GetLastOnType("РОСАККРЕДИТАЦИЯ/Декларация (СМЭВ3)", person_Id, operation_Id, epguId, isEpgu, isOperation);
                            else
                                return GetLastOnType("РОСАККРЕДИТАЦИЯ/Декларация", person_Id, operation_Id, epguId, isEpgu, isOperation);
                        }
                    case SMEVQuestionTypeEnum.Roszmk:
                        {
                            String version = new RegionOptionDAO(_unitOfWork).Get(164).ValueData; 
                            if (version == "1")
                                return GetLastOnType("РОСОБРНАДЗОР (СМЭВ3)", person_Id, operation_Id, epguId, isEpgu, isOperation);
                            else
                                return GetLastOnType("РОСОБРНАДЗОР", person_Id, operation_Id, epguId, isEpgu, isOperation);
                        }
                    case SMEVQuestionTypeEnum.Gismgp:
                        // Option 70 equal to "1" takes precedence; only otherwise is option 221
                        // passed to GISGMPHelper to choose between the two remaining type strings.
                        if (option.ValueData == "1")
                            return GetLastOnType("ГИС ГМП ШАФЛ", person_Id, operation_Id, epguId, isEpgu, isOperation);
                        if (GISGMPHelper.CheckVersionGisGmpFromVersionSmev(new RegionOptionDAO(_unitOfWork).Get(221).ValueData, false, true, false))
                            return GetLastOnType("ГИС ГМП Платежи", person_Id, operation_Id, epguId, isEpgu, isOperation);
                        else
                            return GetLastOnType("ГИС ГМП", person_Id, operation_Id, epguId, isEpgu, isOperation);
                    case SMEVQuestionTypeEnum.Rosreestr:
                        return GetLastOnType("Росреестр", person_Id, operation_Id, epguId, isEpgu, isOperation);
                    case SMEVQuestionTypeEnum.InspectionDepartmentSMEV3:
                        return GetLastOnType("Подразделения/Постановка (СМЭВ3)", person_Id, operation_Id, epguId, isEpgu, isOperation);
                    case SMEVQuestionTypeEnum.UCIPDepartmentSMEV3:
                        return GetLastOnType("Подразделения/Снятие (СМЭВ3)", person_Id, operation_Id, epguId, isEpgu, isOperation);
                    default:
                        return new SMEVQuestion { ResultText = "Неизвестный тип запроса." };
                }
            }
            catch (Exception Err)
            {
                return new SMEVQuestion { ResultText = "Ошибка при получение ответа на запрос." + ExceptionHelper.GetFullMessage(Err) };
            }
        }

        /// <summary>
        /// Exactly one key is used, checked in this order: the EPGU id when isEpgu is set, else the
        /// operation id when isOperation is set, else the person id. The newest by QueryDate wins;
        /// null when nothing matches.
        /// </summary>
        private SMEVQuestion GetLastOnType(String type, long? person_Id, long? operation_Id, String epguId, bool isEpgu, bool isOperation)
        {
            if (isEpgu)
                return DbSet.Where(x => x.PguId == epguId && x.Type == type).OrderByDescending(x => x.QueryDate).FirstOrDefault();
            if (isOperation)
                return DbSet.Where(x => x.Operation_Id == operation_Id && x.Type == type).OrderByDescending(x => x.QueryDate).FirstOrDefault();
            return DbSet.Where(x => x.Person_Id == person_Id && x.Type == type).OrderByDescending(x => x.QueryDate).FirstOrDefault();
        }
        /// <summary>
        /// Counts only requests tied to a person; answered and not yet shown are both required.
        /// </summary>
        public int GetCountNotShowed(long inspector_Id)
        {
            return DbSet.Where(x => x.Inspector_Id == inspector_Id && x.IsGotResult && x.IsShowed == false && x.Person_Id != null).Count();
        }

        public List<SMEVQueryView> GetNotShowedResponse(long inspector_Id)
        {
            // Same filter as GetCountNotShowed but over the view, so the list and the count agree
            // as long as the view keeps one row per request.
            return _unitOfWork.ExecuteQuery<SMEVQueryView>("SELECT * FROM vwSMEVQuery WHERE Inspector_Id={0} AND IsGotResult=1 AND IsShowed=0 AND Person_Id is not null", inspector_Id).ToList();
        }

        /// <summary>
        /// Uses its own UnitOfWork, so the change is saved on its own, separate from the DAO's unit
        /// of work and its tracked entities. Unlike GetCountNotShowed there is no Person_Id
        /// condition, so answered requests without a person are marked too.
        /// </summary>
        public void SetShowed(long inspector_Id)
        {
            using (UnitOfWork context = new UnitOfWork(false))
            {
                foreach (SMEVQuestion item in context.DbSet<SMEVQuestion>().Where(x => x.Inspector_Id == inspector_Id && x.IsGotResult && x.IsShowed == false))
                {
                    item.IsShowed = true;
                }
                // Nothing is written until this save; with no matching rows the loop does nothing.
                context.SaveChangesWithoutCheck();
            }
        }

        /// <summary>
        /// Same as SetShowed for one record; if it is not answered yet or already shown, nothing
        /// changes.
        /// </summary>
        public void SetShowedById(long Id)
        {
            using (UnitOfWork context = new UnitOfWork(false))
            {
                foreach (SMEVQuestion item in context.DbSet<SMEVQuestion>().Where(x => x.Id == Id && x.IsGotResult && x.IsShowed == false))
                {
                    item.IsShowed = true;
                }
                context.SaveChangesWithoutCheck();
            }
        }

        /// <summary>
        /// Обновление ответов на запросы в ФНС
        /// </summary>
        public static bool RefreshResult(out List<string> personsName, int hours, bool isGetAdmViolation, out int count)
        {
            count = 0;
            personsName = new List<string>();
            // Forwards to the overload for Current.Inspector_Id; the outputs assigned above are
            // replaced by that call.
            return RefreshResult(Current.Inspector_Id, out personsName, hours, isGetAdmViolation, out count);
        }

        /// <summary>
        /// Polls the tax-service replies for pending requests and returns true if at least one
        /// reply arrived. count holds how many, and personsName the names of the persons involved,
        /// one entry per answered request that has a person.
        /// </summary>
        public static bool RefreshResult(long inspectorId, out List<string> personsName, int hours, bool isGetAdmViolation, out int count)
        {
            count = 0;
            personsName = new List<string>();
            bool isRefresh = false;
            try
            {
                using (UnitOfWork context = new UnitOfWork(false))
                {
                    // Window of the last `hours` hours: with hours = 24, only requests with
                    // QueryDate in the last day are polled.
                    var date = DateTime.Now.AddHours(-hours);
                    // Besides the inspector's own requests, this also takes those of inspectors
                    // whose inspectorate has code 0. Only four type strings qualify; types ending
                    // in "(СМЭВ3)" are not polled here.
                    var query = context.DbSet<SMEVQuestion>()
                                       .Where(x => !x.IsGotResult &&
                                                   x.QueryDate >= date &&
                                                   (x.Inspector_Id == inspectorId || x.Inspector.Inspectorate.Code == 0) &&
                                                   (x.Type == "ФНС/ЕГРИП" || x.Type == "ФНС/ЕГРЮЛ" || x.Type == "ФНС/ЕГРИППолные" || x.Type == "ФНС/ЕГРЮЛПолные"))
                                       .Select(x => new { x.Type, x.Inspector_Id, x.Person_Id, x.SMEVIdentifire, x.Id}).ToList();
                    foreach (var item in query)
                    {
                        // Each request is polled on its own; any exception, including a null
                        // Inspector_Id on .Value, skips just that request and the loop goes on.
                        try
                        {
                            // The short types go to FNSResponseSMEV and the full ones to
                            // FNSFullResponseSMEV; in both pairs the ЕГРЮЛ variant sets isUL to
                            // true. Only a true return counts as an answer.
                            if (item.Type == "ФНС/ЕГРИП" || item.Type == "ФНС/ЕГРЮЛ")
                            {
                                bool isUL = item.Type == "ФНС/ЕГРЮЛ";
                                if (new SMEVAgent().FNSResponseSMEV(isUL, item.Inspector_Id.Value, item.Person_Id, item.SMEVIdentifire, item.Id))
                                {
                                    count++;
                                    if (item.Person_Id.HasValue)
                                        personsName.Add(new PersonViewDAO(context).GetById(item.Person_Id.Value, 0).Name);
                                    isRefresh = true;
                                }
                            }
                            else if (item.Type == "ФНС/ЕГРИППолные" || item.Type == "ФНС/ЕГРЮЛПолные")
                            {
                                bool isUL = item.Type == "ФНС/ЕГРЮЛПолные";
                                if (new SMEVAgent().FNSFullResponseSMEV(isUL, item.Inspector_Id.Value, item.Person_Id, item.SMEVIdentifire, item.Id))
                                {
                                    count++;
                                    if (item.Person_Id.HasValue)
                                        personsName.Add(new PersonViewDAO(context).GetById(item.Person_Id.Value, 0).Name);
                                    isRefresh = true;
                                }
                            }
                        }
                        catch { }
                    }
                    int cntAdmViol = 0;
                    List<string> personNames = new List<string>();
                    count = count + cntAdmViol;
                    personsName.AddRange(personNames);
                }
                return isRefresh;
            }
            catch (Exception Err)
            {
                try
                {
                    // The log goes to a folder per year, month and day under the application base
                    // directory, created on demand, with lines appended to SmevError.txt.
                    string folder = String.Format(AppDomain.CurrentDomain.BaseDirectory + @"\\SmevError\\{0:yyyy}\\{0:MM}\\{0:dd}", DateTime.Now);
                    if (!System.IO.Directory.Exists(folder))
                        System.IO.Directory.CreateDirectory(folder);
                    folder = folder + "\\";
                    System.IO.StreamWriter sr2 = new System.IO.StreamWriter(folder + @"\\SmevError.txt", true);
                    sr2.WriteLine(String.Format("{0} : {1}", DateTime.Now, ExceptionHelper.GetFullMessage(Err)));
                    sr2.Close();
                }
                catch
                {

                }
            }
            return false;
        }

        /// <summary>
        /// All three filters are optional; ISNULL(param, column) compares a column with itself when
        /// the parameter is null, which turns that condition off.
        /// </summary>
        public List<SMEVRequestWithInspectorate> GetItemsWithInspectorate(long? inspectorateId, DateTime? startDate, DateTime? endDate)
        {
            // Dates are widened to whole days: a startDate at 14:30 becomes 00:00:00 of that day,
            // and an endDate at 14:30 becomes 23:59:59 of its day.
            if (startDate.HasValue)
                startDate = new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day, 0, 0, 0);
            if (endDate.HasValue)
                endDate = new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day, 23, 59, 59);
            // Through the LEFT JOINs a request appears once per OKATOSet row of its inspectorate.
            // Requests without an inspectorate drop out even with a null filter, because i.Id =
            // i.Id is not true for NULL.
            return _unitOfWork.ExecuteQuery<SMEVRequestWithInspectorate>(@"SELECT 
	                s.Id,
	                s.Type,
	                s.QueryDate,
	                i.LongPrintName AS LongInspectorateName,
	                i.Code AS InspectorateCode,
	                o.Code AS OktmoCode
                FROM SMEVQuestionSet s 
                LEFT JOIN InspectorSet ins ON s.Inspector_Id = ins.Id  
                LEFT JOIN InspectorateSet i ON i.Id = ins.Inspectorate_Id
                LEFT JOIN OKATOSet o ON o.Inspectorate_Id = i.Id
                WHERE i.Id = ISNULL({0}, i.Id) AND s.QueryDate >= ISNULL({1}, s.QueryDate) AND s.QueryDate <= ISNULL({2}, s.QueryDate)",
                inspectorateId, startDate, endDate).ToList();
        }

        public List<SMEVQuestion> GetListIsNotGotResult()
        {
            // Returns only unanswered requests of the two automatic GIS GMP types.
            return _unitOfWork.ExecuteQuery<SMEVQuestion>("SELECT * FROM SMEVQuestionSet WHERE (TYPE ={0} OR TYPE = {1}) AND IsGotResult=0", "ГИС ГМП Платежи(Авто)", "ГИС ГМП Квитанции(Авто)").ToList();
        }

        public List<string> GetAllGisGmpListIsNotGotResult()
        {
            // Looks back from DateHelper.StartOfDay of seven days ago to DateHelper.EndOfDay of
            // now and returns only the identifiers of unanswered requests whose type starts with
            // "ГИС ГМП".
            DateTime startDate = DateHelper.StartOfDay(DateTime.Now.AddDays(-7));
            DateTime endDate = DateHelper.EndOfDay(DateTime.Now);
            return _unitOfWork.ExecuteQuery<string>("SELECT SMEVIdentifire FROM SMEVQuestionSet WHERE TYPE LIKE 'ГИС ГМП%' AND IsGotResult=0 AND QueryDate BETWEEN {0} AND {1}", startDate, endDate).ToList();
        }

        public SMEVQuestion GetMvdRequestSmev3()
        {
            // The lower bound is the start of the day of the moment five minutes ago, so just
            // after midnight the previous day is included. Returns one unanswered request of this
            // type or null; the query sets no order.
            return _unitOfWork.ExecuteQuery<SMEVQuestion>("SELECT * FROM SMEVQuestionSet WHERE TYPE ={0} AND IsGotResult = {1} AND QueryDate between {2} and {3}", "МВД (СМЭВ3)", false, DateHelper.StartOfDay(DateTime.Now.AddMinutes(-5)), DateHelper.EndOfDay(DateTime.Now)).FirstOrDefault();
        }

        /// <summary>
        /// Creates and saves a new unanswered record with a queued-status text naming message_id.
        /// Optional ids are copied as given, so null clears nothing but is stored as null.
        /// </summary>
        public SMEVQuestion SaveSmevQuestion(XmlElement documentRequestXML, string message_id, string response, string type, string question, long? person_Id = null,
            string pgu_Id = null, long? inspector_id = null, long? revision_id = null)
        {
            SMEVQuestion smevRequest = Create();
            smevRequest.IsGotResult = false;
            // documentRequestXML must not be null, because OuterXml is read from it.
            smevRequest.QueryXML = documentRequestXML.OuterXml;
            smevRequest.ResultText = String.Format("Запрос {0} поставлен в очередь на обработку.", message_id);
            smevRequest.ShortResultText = String.Format("Запрос {0} поставлен в очередь на обработку.", message_id);
            smevRequest.ResultXml = response;
            smevRequest.Type = type;
            smevRequest.QueryDate = DateTime.Now;
            smevRequest.SMEVIdentifire = message_id;
            smevRequest.Question = question;
            smevRequest.Person_Id = person_Id;
            smevRequest.PguId = pgu_Id;
            smevRequest.Inspector_Id = inspector_id;
            smevRequest.Revision_Id = revision_id;
            // Saves all pending changes of the shared unit of work, not just this record.
            _unitOfWork.SaveChangesWithoutCheck();
            return smevRequest;
        }

        /// <summary>
        /// Reads the counter stored in region option 330, has AsurNumber work out the next number
        /// for currentYear, writes the updated state back and commits, all inside one ReadCommitted
        /// transaction scope.
        /// </summary>
        public int GetNextAsurNumber(int currentYear)
        {
            try
            {
                int number;
                using (var transaction = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required, new System.Transactions.TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
                {
                    var option = new RegionOptionDAO(_unitOfWork).Get(330);
                    var asur = new AsurNumber();
                    asur.Parse(option.ValueData);
                    number = asur.GetNextNumber(currentYear);
                    option.ValueData = asur.ToString();
                    _unitOfWork.SaveChanges();
                    // If anything fails before Complete, disposing the scope rolls back, so the
                    // stored counter is not advanced.
                    transaction.Complete();
                }
                return number;
            }
            catch
            {
                throw new ApplicationException("Ошибка при получении номера АСУР!");
            }
        }

        /// <summary>
        /// Like SaveSmevQuestion but takes the XML as a string and returns the new Id. The GIS GMP
        /// id, EPGU id and person id are set only when given, so empty strings and null leave those
        /// fields at their defaults.
        /// </summary>
        public long CreateSmevQuestion(string queryXML, string message_id, string response, string type, string typeQuery, long? inspectorId, string epguId = null, string billSupplierBillID = null, long? personId = null)
        {
            // A second DAO on the same unit of work, so the record is saved by the
            // SaveChangesWithoutCheck call below.
            SMEVQuestion smev3Request = new SMEVQuestionDAO(_unitOfWork).Create();
            smev3Request.IsGotResult = false;
            smev3Request.QueryXML = queryXML;
            smev3Request.ResultText = String.Format("Запрос {0} поставлен в очередь на обработку.", message_id);
            smev3Request.ShortResultText = String.Format("Запрос {0} поставлен в очередь на обработку.", message_id);
            smev3Request.ResultXml = response;
            smev3Request.Type = type;
            smev3Request.QueryDate = DateTime.Now;
            smev3Request.SMEVIdentifire = message_id;
            smev3Request.Question = typeQuery;
            smev3Request.Inspector_Id = inspectorId;
            if(!String.IsNullOrEmpty(billSupplierBillID))
            {
                smev3Request.GisGmpID = billSupplierBillID;
            }
            if(!String.IsNullOrEmpty(epguId))
            {
                smev3Request.PguId = epguId;
            }
            if(personId != null)
            {
                smev3Request.Person_Id = personId;
            }
            _unitOfWork.SaveChangesWithoutCheck();
            // The Id is read after the save, so it holds the value assigned by the database when
            // the key is generated there.
            return smev3Request.Id;
        }
    }
}
