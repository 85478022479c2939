using System;
using System.Security.Cryptography.X509Certificates;
using IS.GTNExpert.Platform.Common;

namespace IS.GTNExpert.DAL.SMEV
{
    /// <summary>
    /// Набор методов работы с СМЭВ
    /// </summary>
    public static class SmevUtils
    {
        /// <summary>
        /// Указывается как алгоритм ЭЦП при подаче запросов в СМЭВ
        /// </summary>
        public static string Gost2001 = "http://www.w3.org/2001/04/xmldsig-more#gostr34102001-gostr3411";

        /// <summary>
        /// Указывается как алгоритм ЭЦП при подаче запросов в СМЭВ
        /// </summary>
        public static string Gost2012_256 = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-256";

        /// <summary>
        /// Указывается как алгоритм ЭЦП при подаче запросов в СМЭВ
        /// </summary>
        public static string Gost2012_512 = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-512";

        /// <summary>
        /// Возвращает алгоритм подписи по сертификату
        /// </summary>
        /// <param name="certificate">Сертификат</param>
        /// <returns>Алгоритм подписи</returns>
        public static string GetAlgorithm(X509Certificate2 certificate)
        {
            try
            {
                if (certificate == null)
                {
                    throw new ApplicationException("Метод GetAlgorithm. Не указан certificate.");
                }

                if (certificate.PublicKey.Oid == null)
                {
                    throw new ApplicationException("Метод GetAlgorithm. Не указан certificate.PublicKey.Oid.");
                }

                // The algorithm follows the certificate's key, not the issuer's signature. OIDs are
                // compared as exact strings, and a key of any algorithm not checked here is
                // rejected by the exception below.
                if (certificate.PublicKey.Oid.Value == "1.2.643.7.1.1.1.1")
                {
                    return Gost2012_256;
                }
                
                if (certificate.PublicKey.Oid.Value == "1.2.643.7.1.1.1.2")
                {
                    return Gost2012_512;
                }

                if (certificate.PublicKey.Oid.Value == "1.2.643.2.2.19")
                {
                    return Gost2001;
                }

                throw new ApplicationException($"Неизвестный алгоритм ЭЦП: {certificate.PublicKey.Oid.Value}");
            }
            catch (Exception ex)
            {
                // Every failure, including the null checks above, reaches the caller as an
                // ApplicationException that wraps the specific message.
                throw new ApplicationException("Ошибка при получении алгоритма подписи.", ex);
            }
        }

        /// <summary>
        /// isLocal selects the LocalMachine personal store; otherwise the CurrentUser personal
        /// store is searched. Passing false to Find means expired or untrusted certificates are
        /// returned too.
        /// </summary>
        public static X509Certificate2 GetCertificate(string thumbprint, bool isLocal = false)
        {
            try
            {
                // Открываем справочник сертификатов
                var store = new X509Store(StoreName.My, isLocal ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);

                // Находим первый попавшийся сертификат по Thumbprint
                X509Certificate2Collection certs = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);

                // список CN сертификатов
                var subj = "";
                // The subject, serial number and thumbprint of every certificate in the store are
                // gathered so the not-found message shows what is available; this listing is built
                // even when a match exists.
                var cs = store.Certificates;
                foreach (var c in cs)
                {
                    subj += $"CN = {c.Subject}\r\nSN = {c.SerialNumber}\r\nTP = {c.Thumbprint}\r\n\r\n";
                }

                // если не найден, то возвращаем ошибку
                if (certs.Count == 0)
                {
                    throw new System.IO.FileNotFoundException($"Сертификат клиент не найден. Отпечаток {thumbprint}.\r\nСертификаты клиента:\r\n" + subj);
                }

                // When several certificates share the thumbprint, the first one found is used.
                return certs[0];
            }
            catch (Exception ex)
            {
                // The original exception is flattened into the message text and no inner exception
                // is attached.
                throw new ApplicationException("Ошибка при получении сертификата." + Environment.NewLine + ExceptionHelper.GetFullMessage(ex));
            }

        }
    }
}
