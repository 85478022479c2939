/*
 * Tests the SMEV signing helpers against certificates built byte by byte in DER. MakeCertificate
 * nests Der calls to assemble each certificate and gives it fresh GUID bytes, so every call yields
 * a different thumbprint. Change opens a certificate store for writing. Tests that add
 * certificates remove them again in finally blocks, so the stores end as they began even when an
 * assertion fails. Every test belongs to the shared collection and runs against its fixture.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.DAL.Common;
using Xunit;

namespace Tests
{
    /// <summary>Job 28: certificate look-up, the signature algorithm of its key, and client-side signing as far as the browser.</summary>
    [Collection(SmevCollection.Name)]
    public class SigningTests
    {
        /// <summary>
        /// Key OID of the one algorithm the store and browser tests use, so that GetAlgorithm
        /// accepts their certificates.
        /// </summary>
        const string Gost256 = "1.2.643.7.1.1.1.1";

        /// <summary>
        /// Taking the fixture makes xUnit build the shared database, service and Current before
        /// these tests run; the instance itself is not kept.
        /// </summary>
        public SigningTests(SmevFixture fixture) { }

        // each key is issued under a GOST 2012-256 signature: the key, not the issuer, decides
        [Theory]
        [InlineData("1.2.643.2.2.19", "http://www.w3.org/2001/04/xmldsig-more#gostr34102001-gostr3411")]
        [InlineData(Gost256, "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-256")]
        [InlineData("1.2.643.7.1.1.1.2", "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-512")]
        public void GostCertificateMapsToItsAlgorithmUri(string keyOid, string uri)
        {
            Assert.Equal(uri, SmevUtils.GetAlgorithm(MakeCertificate(keyOid)));
        }

        [Fact]
        public void OtherAlgorithmAndNoCertificateAreRefused()
        {
            // A key OID outside the three mapped ones is refused: the outer message stays generic
            // and the inner exception carries the OID.
            var other = Assert.Throws<ApplicationException>(() => SmevUtils.GetAlgorithm(MakeCertificate("1.2.840.113549.1.1.1")));
            Assert.Equal("Ошибка при получении алгоритма подписи.", other.Message);
            Assert.Equal("Неизвестный алгоритм ЭЦП: 1.2.840.113549.1.1.1", other.InnerException.Message);
            // A null certificate is wrapped the same way.
            Assert.Contains("Не указан certificate.", Assert.Throws<ApplicationException>(() => SmevUtils.GetAlgorithm(null)).InnerException.Message);
        }

        [Fact]
        public void CertificateIsFoundInTheStoreAskedForAndAMissingOneListsTheStore()
        {
            var machine = MakeCertificate(Gost256);
            var user = MakeCertificate(Gost256);
            Change(StoreLocation.LocalMachine, s => s.Add(machine));
            Change(StoreLocation.CurrentUser, s => s.Add(user));
            try
            {
                // Passing true searches LocalMachine; the default searches CurrentUser.
                Assert.Equal(machine.Thumbprint, SmevUtils.GetCertificate(machine.Thumbprint, true).Thumbprint);
                Assert.Equal(user.Thumbprint, SmevUtils.GetCertificate(user.Thumbprint).Thumbprint);
                // The machine certificate is absent from the CurrentUser store, so the error lists
                // what that store holds, one "TP = " thumbprint per entry.
                var missing = Assert.Throws<ApplicationException>(() => SmevUtils.GetCertificate(machine.Thumbprint));
                Assert.StartsWith("Ошибка при получении сертификата.", missing.Message);
                Assert.Contains("Сертификат клиент не найден. Отпечаток " + machine.Thumbprint, missing.Message);
                Assert.Contains("TP = " + user.Thumbprint, missing.Message);
            }
            finally
            {
                Change(StoreLocation.LocalMachine, s => s.Remove(machine));
                Change(StoreLocation.CurrentUser, s => s.Remove(user));
            }
        }

        [Fact]
        public void SigningRefusesABlankThumbprint()
        {
            // A whitespace-only thumbprint counts as blank, as null does, and the check throws a
            // plain Exception rather than ApplicationException.
            Assert.Equal("Не указан отпечаток ЭЦП.", Assert.Throws<Exception>(() => SmevClientSigner.SignXmlOnClient("<a/>", " ")).Message);
            Assert.Equal("Не указан отпечаток ЭЦП.", Assert.Throws<Exception>(() => SmevClientSigner.SignCadesBesOnClient("текст", null)).Message);
        }

        [Fact]
        public void WithAStoredGostCertificateSigningGetsAsFarAsTheBrowser()
        {
            // The signing page must sit next to the test binaries, or the browser step would fail
            // for a different reason.
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SMEV", "GisGmpJSNew.html")));
            var certificate = MakeCertificate(Gost256);
            Change(StoreLocation.LocalMachine, s => s.Add(certificate));
            // Saved so the finally block can restore the program's own browser.
            var browser = Current.WebBrowser;
            // Keep the WebBrowser's synchronization context off this pool thread: later tests on it make WCF calls.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Current.WebBrowser = new WebBrowser();
            try
            {
                // Mono's WebBrowser has no engine: the page gets no Document, so the step after loading it fails.
                var xml = Assert.Throws<ApplicationException>(() => SmevClientSigner.SignXmlOnClient("<a/>", certificate.Thumbprint, isSmev3: true, packageId: "p-1"));
                // The browser failure surfaces only as this generic wrapper message.
                Assert.Equal("Ошибка при подписи сообщения.", xml.Message);
                var cades = Assert.Throws<ApplicationException>(() => SmevClientSigner.SignCadesBesOnClient("текст", certificate.Thumbprint));
                Assert.Equal("Ошибка при подписи сообщения.", cades.Message);
            }
            finally
            {
                Current.WebBrowser.Dispose();
                Current.WebBrowser = browser;
                Change(StoreLocation.LocalMachine, s => s.Remove(certificate));
            }
        }

        /// <summary>
        /// Opens the personal (My) store at location for writing and closes it in finally, even
        /// when change throws.
        /// </summary>
        static void Change(StoreLocation location, Action<X509Store> change)
        {
            var store = new X509Store(StoreName.My, location);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                change(store);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Builds one DER element: tag byte, length, then the parts concatenated. Bodies under 128
        /// bytes take a one-byte length; up to 255 take 0x81 plus one byte; longer ones take 0x82
        /// plus two big-endian bytes. A 300-byte body gives 0x82 0x01 0x2C.
        /// </summary>
        static byte[] Der(int tag, params byte[][] parts)
        {
            var body = parts.SelectMany(p => p).ToArray();
            var length = body.Length < 128 ? new[] { (byte)body.Length }
                : body.Length < 256 ? new byte[] { 0x81, (byte)body.Length } : new byte[] { 0x82, (byte)(body.Length >> 8), (byte)body.Length };
            return new[] { (byte)tag }.Concat(length).Concat(body).ToArray();
        }

        /// <summary>
        /// A self-issued X.509 v3 certificate with a key of the algorithm keyOid, signed (in form only) by GOST 2012-256, with a
        /// subject key identifier (Mono's store names its files by it when it has no hash for the algorithm).
        /// </summary>
        static X509Certificate2 MakeCertificate(string keyOid)
        {
            var id = Guid.NewGuid().ToByteArray();
            // The signature algorithm identifier is a SEQUENCE holding only the OID. It appears
            // both inside the signed part and after it, and X.509 requires the two to match.
            var algorithm = Der(0x30, CryptoConfig.EncodeOID("1.2.643.7.1.1.3.2"));
            // A SEQUENCE of one SET holding one common-name attribute as a UTF8String; it serves
            // as both issuer and subject.
            var name = Der(0x30, Der(0x31, Der(0x30, CryptoConfig.EncodeOID("2.5.4.3"), Der(0x0C, Encoding.UTF8.GetBytes("Тест " + keyOid)))));
            // Key info: algorithm keyOid with two parameter OIDs, then a BIT STRING. Its leading
            // zero byte counts unused bits, and it wraps a 64-byte OCTET STRING.
            var key = Der(0x30, Der(0x30, CryptoConfig.EncodeOID(keyOid), Der(0x30, CryptoConfig.EncodeOID("1.2.643.2.2.35.1"), CryptoConfig.EncodeOID("1.2.643.7.1.1.2.2"))),
                          Der(0x03, new byte[1], Der(0x04, new byte[64])));
            var validity = Der(0x30, Der(0x17, Encoding.ASCII.GetBytes("200101000000Z")), Der(0x17, Encoding.ASCII.GetBytes("401231000000Z")));
            // Explicit [3] extensions holding the subject key identifier, whose value is an OCTET
            // STRING wrapping another OCTET STRING of the 16 GUID bytes.
            var extensions = Der(0xA3, Der(0x30, Der(0x30, CryptoConfig.EncodeOID("2.5.29.14"), Der(0x04, Der(0x04, id)))));
            // Version [0] INTEGER 2 marks v3. The serial is 0x01 plus the first seven GUID bytes:
            // eight bytes whose leading 0x01 keeps the INTEGER positive.
            var tbs = Der(0x30, Der(0xA0, Der(0x02, new byte[] { 2 })), Der(0x02, new byte[] { 1 }.Concat(id.Take(7)).ToArray()), algorithm, name, validity, name, key, extensions);
            // The outer SEQUENCE repeats the algorithm and ends with a 65-byte BIT STRING: one
            // unused-bits byte and 64 signature bytes.
            return new X509Certificate2(Der(0x30, tbs, algorithm, Der(0x03, new byte[65])));
        }
    }
}
