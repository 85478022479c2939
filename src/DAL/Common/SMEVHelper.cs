using System;
using System.IO;
using System.IO.Compression;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.SMEV;

namespace IS.GTNExpert.DAL.Common
{
    /// <summary>
    /// Пакеты документов для СМЭВ
    /// </summary>
    public static class SMEVHelper
    {
        /// <summary>
        /// Zip-архив: файл (file.Name), при isSgn — его откреплённая подпись CAdES-BES (file.Name + ".sig"),
        /// описание "req_{requestCode}.xml", при signXml — его подпись (".xml.sig"), при withAnnotation — аннотация
        /// файла, если она есть (под именем из описания: file.Name + ".annotation.sig"). Подписи делаются сертификатом thumbprint на клиенте.
        /// requestCode — новый код запроса (Guid).
        /// </summary>
        public static byte[] CreateZipFileWithSigner(EPGUStatementStatusFile file, byte[] xml, bool isSgn, string thumbprint,
                                                     bool signXml, out string requestCode, bool withAnnotation)
        {
            requestCode = Guid.NewGuid().ToString();
            var xmlName = "req_" + requestCode + ".xml";
            var content = file.Data ?? new byte[0];
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    AddEntry(zip, file.Name, content);
                    if (isSgn)
                    {
                        AddEntry(zip, file.Name + ".sig", Sign(content, thumbprint));
                    }
                    AddEntry(zip, xmlName, xml);
                    if (signXml)
                    {
                        AddEntry(zip, xmlName + ".sig", Sign(xml, thumbprint));
                    }
                    if (withAnnotation && file.Annotation != null)
                    {
                        AddEntry(zip, file.Name + ".annotation.sig", file.Annotation);
                    }
                }
                return ms.ToArray();
            }
        }

        private static byte[] Sign(byte[] data, string thumbprint)
        {
            return Convert.FromBase64String(SmevClientSigner.SignCadesBesOnClient(Convert.ToBase64String(data), thumbprint));
        }

        private static void AddEntry(ZipArchive zip, string name, byte[] data)
        {
            using (var stream = zip.CreateEntry(name).Open())
            {
                stream.Write(data, 0, data.Length);
            }
        }
    }
}
