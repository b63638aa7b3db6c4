/*
 * Looks up the certificate in Data/test.pfx by thumbprint, using the password from the application
 * settings. The thumbprint is written both with spaces in lower case and with colons in upper
 * case.
 */
using Dorvafen.ScriptExchange.Common;
using Xunit;

namespace Dorvafen.ScriptExchangeAdapter.Tests
{
    public class CertificateHelperTests
    {
        [Fact]
        public void GetPKICertificateFindsTheCertificateByThumbprintAsConfigured()
        {
            string password = GlobalConstants.CertificateVersioningService_PrivateKeyPassword;

            const string missing = "00 11 22 33 44 55 66 77 88 99 aa bb cc dd ee ff 00 11 22 33";

            // a thumbprint that the store lacks is looked up again, not kept as found
            Assert.Null(CertificateHelper.GetPKICertificate(missing, "Data/test.pfx", password));
            Assert.Null(CertificateHelper.GetPKICertificate(missing, "Data/test.pfx", password));
            var spaced = CertificateHelper.GetPKICertificate("c6 fb 5b 21 38 55 5c 0b 30 25 3d dc 20 6b 48 b5 af f4 9c 41", "Data/test.pfx", password);
            var coloned = CertificateHelper.GetPKICertificate("C6:FB:5B:21:38:55:5C:0B:30:25:3D:DC:20:6B:48:B5:AF:F4:9C:41", "Data/test.pfx", password);

            // Both spellings resolve to the upper-case hex form with no separators. Both return
            // the same instance, and the private key is loaded with it.
            Assert.Equal("C6FB5B2138555C0B30253DDC206B48B5AFF49C41", spaced.Thumbprint);
            Assert.Same(spaced, coloned);
            Assert.True(spaced.HasPrivateKey);
        }
    }
}
