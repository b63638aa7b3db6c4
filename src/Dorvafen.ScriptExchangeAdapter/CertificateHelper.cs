namespace Dorvafen.ScriptExchangeAdapter
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using Dorvafen.ScriptExchange.Common;
    using Dorvafen.ScriptExchange.Common.Utilities;
    using Dorvafen.ScriptExchangeAdapter.PKIStore;

    /// <summary>
    /// CertificateHelper used to get certificate from windows store or ensure certificate existed in windows store
    /// </summary>
    public static class CertificateHelper
    {
        /// <summary>
        /// Cache shared by the PKI store and Windows store lookups, keyed only by thumbprint. A
        /// certificate cached by one lookup is returned by the other for the same thumbprint.
        /// Entries are never removed.
        /// </summary>
        private static List<X509Certificate2> certificateList = new List<X509Certificate2>();

        /// <summary>
        /// Gets the CertificateThumbprint
        /// </summary>
        /// <value>The CertificateThumbprint.</value>
        internal static string CertificateThumbprint
        {
            get
            {
                return ConfigurationManager.AppSettings["Certificate.Thumbprint"];
            }
        }

        /// <summary>
        /// Gets Pki certificate
        /// </summary>
        /// <returns>any of certificate existed in pki store</returns>
        internal static X509Certificate2 GetPKICertificate()
        {
            return GetPKICertificate(CertificateThumbprint, PKIStoreLocation, PKIStorePassword);
        }

        /// <summary>
        /// Gets Pki certificate
        /// </summary>
        /// <returns>find certificate from Pki store with given certificate thumbprint</returns>
        internal static X509Certificate2 GetPKICertificate(string certificatethumbprint)
        {
            return GetPKICertificate(certificatethumbprint, PKIStoreLocation, PKIStorePassword);
        }
        /// <summary>
        /// Gets Pki certificate from given pki store path and password
        /// </summary>
        /// <returns>find certificate from Pki store with given certificate thumbprint, pki store path and password</returns>
        internal static X509Certificate2 GetPKICertificate(string thumbprint, string pkistorelocation, string pkistorepassword)
        {
            X509Certificate2 certificate;
            // Strips separators so "AB:CD EF" and "ABCDEF" match. A null thumbprint throws here.
            thumbprint = thumbprint.Replace(" ", "").Replace(":", "");
            // The cache is checked first and compared case-insensitively. On a hit, the given
            // store path and password are ignored.
            var cachedCertificate = certificateList.Where(x => x.Thumbprint.ToUpper() == thumbprint.ToUpper()).FirstOrDefault();
            if (cachedCertificate == null)
            {
                // Initialize PSI Certificate Manager
                using (PsiCertificateManager certificateManager = new PsiCertificateManager(pkistorelocation, pkistorepassword))
                {
                    certificate = certificateManager.FindPsiCertificateByThumbprint(thumbprint);
                }

                // Only certificates that were found are cached, so a miss queries the store again
                // on the next call.
                if (certificate != null)
                    certificateList.Add(certificate);
            }
            else
                certificate = cachedCertificate;

            return certificate;
        }

        /// <summary>
        /// Gets all certificates from given pki store path and password
        /// </summary>
        /// <returns>the certificates in the pki store</returns>
        internal static X509Certificate2[] GetPKICertificate(string pkistorelocation, string pkistorepassword)
        {
            // Reads the whole store on every call and does not use or fill the cache.
            X509Certificate2[] certificates;

            using (PsiCertificateManager certificateManager = new PsiCertificateManager(pkistorelocation, pkistorepassword))
            {
                certificates = certificateManager.ListPsiCertificates();
            }

            return certificates;
        }

        /// <summary>
        /// true if pki store is used, otherwsiwe false. Default false
        /// </summary>
        internal static bool IsPKIStoreEnabled
        {
            get
            {
                bool enabled = false;
                // A missing or unparsable value such as "yes" leaves false. "True" and "true" both
                // parse.
                Boolean.TryParse(ConfigurationManager.AppSettings["PKIStore.Enabled"], out enabled);
                return enabled;
            }
        }

        /// <summary>
        /// Gets the path where pki smart card store resided
        /// </summary>
        private static string PKIStoreLocation
        {
            get
            {
                return ConfigurationManager.AppSettings["PKIStore.Location"];
            }
        }

        /// <summary>
        /// Gets the certificate password
        /// </summary>
        private static string PKIStorePassword
        {
            get
            {
                return ConfigurationManager.AppSettings["PKIStore.Password"];
            }
        }

        /// <summary>
        /// Gets certificate from windows store by given thumbprint, storename and storelocation
        /// </summary>
        /// <returns></returns>
        public static X509Certificate2 GetCertificateFromWindowsStore(string thumbprint, string storeName, string storeLocation)
        {
            X509Certificate2 certificate;

            // remove spaces and colons
            thumbprint = thumbprint.Replace(" ", "").Replace(":", "");

            // Same cache as the PKI lookup, so a certificate cached there is returned here without
            // opening the Windows store.
            var cachedCertificate = certificateList.Where(x => x.Thumbprint.ToUpper() == thumbprint.ToUpper()).FirstOrDefault();
            if(cachedCertificate==null)
            {
                // Get certificate store
                X509Store store = GetCertificateStore(storeName, storeLocation);

                store.Open(OpenFlags.ReadOnly);

                // Find client certificate
                X509Certificate2Collection certificateCollection = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);

                // No match, or more than one, gives null rather than picking one. The search
                // passes validOnly false, so expired or untrusted certificates still match.
                if (certificateCollection.Count == 1)
                {              
                    certificateList.Add(certificateCollection[0]);
                    certificate = certificateCollection[0];
                }
                else
                {
                    certificate = null;            
                }

                // Close store
                store.Close();
            }
            else
                certificate = cachedCertificate;

            return certificate;
        }

        #region private helper functions.

        /// <summary>
        /// Gets Certificate Store by given store name and location
        /// </summary>
        /// <returns></returns>
        private static X509Store GetCertificateStore(string storeName, string storeLocation)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name: "My"
            // and "LocalMachine" parse, "my" throws.
            StoreName store_Name = (StoreName)Enum.Parse(typeof(StoreName), storeName);
            StoreLocation store_Location = (StoreLocation)Enum.Parse(typeof(StoreLocation), storeLocation);

            return new X509Store(store_Name, store_Location);
        }

        /// <summary>
        /// Installs certificate to given store
        /// </summary>
        internal static void InstallCertificate(byte[] certificateRawData, string storeName, string storeLocation)
        {
            // Get certificate store
            X509Store store = GetCertificateStore(storeName, storeLocation);

            store.Open(OpenFlags.ReadWrite);

            // The PFX is opened with the versioning service password. PersistKeySet keeps the
            // private key with the stored certificate. Exportable is what lets EncryptionHelper
            // later export the private key as XML.
            X509Certificate2 certificate = new X509Certificate2(certificateRawData, ScriptExchange.Common.GlobalConstants.CertificateVersioningService_PrivateKeyPassword, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            store.Add(certificate);

            // Close store
            store.Close();
        }

        #endregion
    }
}
