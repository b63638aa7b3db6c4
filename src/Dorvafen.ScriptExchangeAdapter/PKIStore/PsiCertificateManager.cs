/*
 * Loads every certificate from a PKCS#12 file into memory at construction and looks them up by
 * thumbprint, ignoring case. Dispose empties the in-memory collection.
 */
namespace Dorvafen.ScriptExchangeAdapter.PKIStore
{
    using System;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// The PKI store: a PKCS#12 file holding the certificates of the service providers, opened with its password
    /// </summary>
    public class PsiCertificateManager : IDisposable
    {
        private X509Certificate2Collection certificates = new X509Certificate2Collection();

        public PsiCertificateManager(string storePath, string password)
        {
            // Import throws when the file cannot be read or the password is wrong, so a bad store
            // fails at construction. Exportable lets the private keys be exported later.
            certificates.Import(storePath, password, X509KeyStorageFlags.Exportable);
        }

        public X509Certificate2 FindPsiCertificateByThumbprint(string thumbprint)
        {
            // Returns null when no certificate matches.
            return ListPsiCertificates().FirstOrDefault(c => String.Equals(c.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase));
        }

        public X509Certificate2[] ListPsiCertificates()
        {
            return certificates.Cast<X509Certificate2>().ToArray();
        }

        public void Dispose()
        {
            certificates.Clear();
        }
    }
}
