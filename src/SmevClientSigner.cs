/*
 * Signs XML or other content on the client by loading a local HTML page from the SMEV folder under
 * the application's startup directory into a shared browser control and calling JavaScript
 * functions in it. Each script returns an object with success and data fields. Both methods check
 * the thumbprint, set the browser's URL only if it has none yet, and pump the message loop until
 * the page has loaded before invoking the script. The XML method first swaps the GOST 2001
 * algorithm URI in the input for the one matching the certificate's key, looked up in the local
 * machine store.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.SMEV
{
    /// <summary>
    /// Подписывает XML-строку, передаваемую на сервер СМЭВ
    /// </summary>
    public class SmevClientSigner
    {
        /// <summary>
        /// Подписывает XML-строку, передаваемую на сервер СМЭВ
        /// </summary>
        /// <param name="xmlString">XML-строка</param>
        /// <param name="thumbprint">Отпечаток сертификата</param>
        /// <param name="isXades">XML XAdES</param>
        /// <param name="isSmev3">СМЭВ 3.0</param>
        /// <param name="packageId">Идентификатор пакета (для СМЭВ 3.0)</param>
        /// <returns>Подписанная строка</returns>
        public static string SignXmlOnClient(string xmlString, string thumbprint, bool isXades = false, bool isSmev3 = false, string packageId = null)
        {
            // The thumbprint is checked before the certificate lookup, so an empty value fails
            // here rather than in the store search.
            if (string.IsNullOrWhiteSpace(thumbprint))
            {
                // This is thrown outside the try block, so it reaches the caller unwrapped.
                throw new Exception(@"Не указан отпечаток ЭЦП.");
            }

            // алгоритм подписи
            var algorithm = SmevUtils.GetAlgorithm(SmevUtils.GetCertificate(thumbprint, true));
            // Replace swaps every occurrence of the GOST 2001 URI. For a key with OID
            // 1.2.643.7.1.1.1.1 it becomes the 2012-256 URI, and for a 2001 key the text is
            // unchanged. A failed certificate or algorithm lookup also escapes before the try
            // block.
            xmlString = xmlString.Replace(SmevUtils.Gost2001, algorithm);

            try
            {
                var url = new Uri(Path.Combine(Application.StartupPath, "SMEV", "GisGmpJSNew.html"));
                // When the browser already has any URL it is not navigated again, so later calls
                // reuse the page already loaded.
                if (Current.WebBrowser.Url == null)
                {
                    Current.WebBrowser.Url = url;
                }

                Current.WebBrowser.Document.Encoding = "UTF-8";

                // DoEvents lets navigation progress on the UI thread, and the caller blocks until
                // loading completes.
                while (Current.WebBrowser.ReadyState != WebBrowserReadyState.Complete)
                {
                    Application.DoEvents();
                }

                while (Current.WebBrowser.IsBusy)
                {
                    Application.DoEvents();
                }

                dynamic res = null;
                // In SMEV 3 mode signXadesSmev3 is used with packageId and isXades is ignored.
                // Otherwise isXades chooses between signXades and sign.
                if (!isSmev3)
                {
                    res = isXades ?
                              Current.WebBrowser.Document.InvokeScript("signXades", new object[] { xmlString, thumbprint }) :
                              Current.WebBrowser.Document.InvokeScript("sign", new object[] { xmlString, thumbprint });
                }
                else
                {
                    res = Current.WebBrowser.Document.InvokeScript("signXadesSmev3", new object[] { xmlString, thumbprint, packageId });
                }

                if (res.success == true)
                {
                    return res.data;
                }

                // The catch below rewraps this exception, so the script's message ends up as the
                // inner exception.
                throw new ApplicationException("Ошибка при подписи сообщения: " + res.data);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при подписи сообщения.", ex);
            }
        }

        /// <summary>
        /// Подписывает XML-строку, передаваемую на сервер СМЭВ
        /// </summary>
        /// <param name="content">Содержимое</param>
        /// <param name="thumbprint">Отпечаток сертификата</param>
        /// <returns>Подписанная строка</returns>
        public static string SignCadesBesOnClient(string content, string thumbprint)
        {
            // Same checks and page loading as in SignXmlOnClient, but the content is passed to the
            // script without any algorithm substitution.
            if (string.IsNullOrWhiteSpace(thumbprint))
            {
                throw new Exception(@"Не указан отпечаток ЭЦП.");
            }


            try
            {
                var url = new Uri(Path.Combine(Application.StartupPath, "SMEV", "GisGmpJSNew.html"));
                if (Current.WebBrowser.Url == null)
                {
                    Current.WebBrowser.Url = url;
                }

                Current.WebBrowser.Document.Encoding = "UTF-8";

                while (Current.WebBrowser.ReadyState != WebBrowserReadyState.Complete)
                {
                    Application.DoEvents();
                }

                while (Current.WebBrowser.IsBusy)
                {
                    Application.DoEvents();
                }

                dynamic res = Current.WebBrowser.Document.InvokeScript("signCadesBes", new object[] { content, thumbprint });

                if (res.success == true)
                {
                    return res.data;
                }

                // As above, this is caught and rewrapped by the catch block below.
                throw new ApplicationException("Ошибка при подписи сообщения: " + res.data);

            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при подписи сообщения.", ex);
            }
        }
    }
}
