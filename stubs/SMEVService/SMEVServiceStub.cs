// Stand-in for the SMEV service (the server that relays requests over the government service bus to the agencies).
// The bus and the agencies behind it are not rebuilt: this class does what the service does on this side of the bus,
// recording each request as an SMEVQuestion row in the same database through the project's own DAOs and computing every
// reply from its input and that database. It is hosted by ServiceHost with BasicHttpBinding on 127.0.0.1.
using System;
using System.Configuration;
using System.ServiceModel;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.DAL.Common.SMEVServiceReference;

namespace Stubs
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class SMEVServiceStub : ISMEVService
    {
        /// <summary>Версия сервиса, дата сертификата и версия сервиса ФССП (настройки заглушки).</summary>
        public static string ServiceVersion = ConfigurationManager.AppSettings["SMEVServiceVersion"] ?? "2.15";
        public static string CertDate = ConfigurationManager.AppSettings["SMEVServiceCertDate"] ?? DateTime.Today.AddYears(1).ToString("dd.MM.yyyy");
        public static string FSSPServiceVersion = ConfigurationManager.AppSettings["SMEVServiceFSSPVersion"] ?? "1.0";
        /// <summary>Адрес авторизации СУДИР (настройка заглушки).</summary>
        public static string SudirAuthorizationUrl = ConfigurationManager.AppSettings["SudirAuthorizationUrl"] ?? "http://127.0.0.1/sudir/oauth/authorize";

        /// <summary>Открывает сервис на 127.0.0.1:port; адрес клиента — Address(port).</summary>
        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(typeof(SMEVServiceStub));
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            host.AddServiceEndpoint(typeof(ISMEVService), binding, Address(port));
            host.Open();
            return host;
        }

        public static string Address(int port) => "http://127.0.0.1:" + port + "/SMEVService";

        public SMEVServiceGISGMPInfo GetGisGmpInfo() => GetGisGmpInfoWithSession(null);

        public SMEVServiceGISGMPInfo GetGisGmpInfoWithSession(long? netMachineId)
        {
            using (var uow = new UnitOfWork(false))
            {
                return new SMEVServiceGISGMPInfo
                {
                    ServiceVersion = ServiceVersion,
                    CertDate = CertDate,
                    FSSPServiceVersion = FSSPServiceVersion,
                    NetMachineSessionId = netMachineId.HasValue ? new NetMachineDAO(uow).GetSessionId(netMachineId) : null
                };
            }
        }

        /// <summary>Записывает запрос как SMEVQuestion через SMEVQuestionDAO и возвращает его Id.</summary>
        protected static long Record(string type, string queryXml, string question, long? inspId, long? personId = null, string pguId = null, string billId = null)
        {
            using (var uow = new UnitOfWork(false))
            {
                return new SMEVQuestionDAO(uow).CreateSmevQuestion(queryXml, Guid.NewGuid().ToString(), null, type, question, inspId, pguId, billId, personId);
            }
        }
    }
}
