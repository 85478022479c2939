// Stand-in for the GOST OID registration that CryptoPro CSP makes in Windows' CryptoAPI: Mono's OID look-up knows no
// GOST signature algorithm, so X509Certificate2.SignatureAlgorithm throws for a GOST certificate until it is named here.
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;

namespace Stubs
{
    /// <summary>Names the three GOST signature OIDs in Mono's OID cache (nothing to do where the look-up has no such cache).</summary>
    public static class GostOids
    {
        public static void Register()
        {
            var field = typeof(Oid).Assembly.GetType("Internal.Cryptography.OidLookup")?.GetField("s_lateBoundOidToFriendlyName", BindingFlags.Static | BindingFlags.NonPublic);
            if (!(field?.GetValue(null) is ConcurrentDictionary<string, string> names))
                return;
            names.TryAdd("1.2.643.2.2.3", "ГОСТ Р 34.11/34.10-2001");
            names.TryAdd("1.2.643.7.1.1.3.2", "ГОСТ Р 34.11-2012/34.10-2012 256 бит");
            names.TryAdd("1.2.643.7.1.1.3.3", "ГОСТ Р 34.11-2012/34.10-2012 512 бит");
        }
    }
}
