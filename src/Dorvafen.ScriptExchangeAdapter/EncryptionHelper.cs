/*
 * Encrypts and decrypts the item contents of ePrescription XML messages with a hybrid scheme. Each
 * message gets a fresh Rijndael key and IV, and every item's Content is compressed and encrypted
 * with them. The key and IV are RSA-encrypted with the default certificate and stored beside the
 * content in a SessionKey element, together with the certificate version. Decryption reads each
 * item's SessionKey, picks the certificate by its recorded version and reverses the steps.
 * LoadCertificates must run first, because it fills the static configuration and certificate list
 * that the other members read.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

using Dorvafen.ScriptExchange.Common;
using Dorvafen.ScriptExchange.Common.Utilities;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchange.DataContracts.CertificateInformation;
using Dorvafen.ScriptExchangeAdapter.CertificateVersioningService;

#endregion


namespace Dorvafen.ScriptExchangeAdapter
{
    /// <summary>
    /// All state is static and process-wide, so a second LoadCertificates call replaces the
    /// certificate list that encryption and decryption read.
    /// </summary>
    internal static class EncryptionHelper
    {
        /// <summary>
        /// Set by LoadCertificates and null until then, so UseVersioningService, Interval and
        /// certificate loading throw NullReferenceException if used before it.
        /// </summary>
        private static CertificateInformationConfiguration configuration;
        /// <summary>
        /// Holds one entry per loaded certificate. Both lookups below use Single, so exactly one
        /// entry must be marked IsDefault for encryption, and each version must appear once for
        /// decryption.
        /// </summary>
        private static List<CertificateInformation> certificateInformations; 
        private static string SERVICE_NAME = "Dorvafen Adapter";

        internal static bool UseVersioningService
        {
            get
            {
                return configuration.UseVersioningService;
            }
        }

        internal static int Interval
        {
            get
            {
                return configuration.IntervalInHours;
            }
        }

        private static string CurrentVersion
        {
            get
            {
                return CurrentCertificateInformation.Version;
            }
        }

        /// <summary>
        /// Single throws InvalidOperationException when no entry, or more than one entry, is the
        /// default, so encryption then fails.
        /// </summary>
        private static CertificateInformation CurrentCertificateInformation
        {
            get
            {
                var currentCertificateInformation = certificateInformations.Where(c => c.IsDefault).Single();

                return currentCertificateInformation;
            }
        }

        private static X509Certificate2 Currentx509Certificate
        {
            get
            {
                return CurrentCertificateInformation.Certificate;
            }
        }

        /// <summary>
        /// Resolves the certificate named by a message's CertificateVersion. An unknown version, or
        /// one listed twice, makes Single throw, and DecryptMessage turns that into its E99007
        /// policy exception.
        /// </summary>
        private static X509Certificate2 GetCertificateByVersion(string version)
        {
            var certificateInformation = certificateInformations.Where(c => c.Version == version).Single();

            return certificateInformation.Certificate;
        }

        /// <summary>
        /// Rebuilds the certificate list from scratch on each call and matches every entry by
        /// thumbprint against the configured Windows store. With the versioning service enabled, a
        /// certificate missing from the store is fetched by version, built from its base64 data and
        /// installed into the store. In configuration mode, a missing certificate stops loading
        /// with E99028.
        /// </summary>
        internal static void LoadCertificates()
        {
            try
            {
                certificateInformations = new List<CertificateInformation>();
                configuration = CertificateInformationConfiguration.Settings;
                
                // Both sources are read through a non-generic IEnumerator, so the loop casts
                // Current to the type that matches the chosen source.
                var enumerator = configuration.UseVersioningService ? GetCertificatesFromService() : GetCertificatesFromConfiguration();

                while (enumerator.MoveNext())
                {
                    CertificateInformationConfigurationElement certificateConfiguration;
                    CertificateInformation certificateInformation;

                    if (configuration.UseVersioningService)
                    {
                        certificateInformation = (CertificateInformation)enumerator.Current;
                    }
                    else
                    {
                        certificateConfiguration = (CertificateInformationConfigurationElement)enumerator.Current;
                        certificateInformation = new CertificateInformation(certificateConfiguration);
                    }

                    X509Certificate2 certificate = Getx509Certificate(certificateInformation.Thumbprint);

                    // The list entry is replaced by the entry the service returns for its version,
                    // and that entry's RawData supplies the certificate that is built and
                    // installed.
                    if (certificate == null && configuration.UseVersioningService)
                    {
                        certificateInformation = GetCertificateFromService(certificateInformation.Version);

                        // Exportable lets DecryptSessionKeyItems export the private key as XML
                        // later, and PersistKeySet keeps the key after import.
                        certificate = new X509Certificate2(Convert.FromBase64String(certificateInformation.RawData),
                                                GlobalConstants.CertificateVersioningService_PrivateKeyPassword,
                                                X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                        CertificateHelper.InstallCertificate(Convert.FromBase64String(certificateInformation.RawData), 
                            configuration.StoreName,
                            configuration.StoreLocation);
                    }
                    
                    // Reached in configuration mode when the thumbprint is not in the store, and
                    // the message names the thumbprint that was searched for.
                    if (certificate == null)
                    {
                        var message = String.Format(ErrorMessages.E99028, certificateInformation.Thumbprint);
                        throw new ApplicationException(message);
                    }

                    certificateInformation.Certificate = certificate;
                    certificateInformations.Add(certificateInformation);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including E99028, goes through the default exception policy and its
                // result is thrown. Entries added before the failure remain in
                // certificateInformations.
                throw ExceptionHelper.ExecuteExceptionPolicy(ex, ExceptionPolicyName.Default);
            }
        }

        private static CertificateInformation GetCertificateFromService(string version)
        {
            CertificateInformation certificateInformation;

            using (var client = new CertificateVersioningServiceClient())
            {
                certificateInformation = client.GetCertificateByVersion(version);
            }

            return certificateInformation;
        }

        /// <summary>
        /// Fetches the full certificate list from the service. The client is disposed once the
        /// enumerator is obtained, before the caller iterates it.
        /// </summary>
        private static IEnumerator GetCertificatesFromService()
        {
            IEnumerator enumerator;

            using (var client = new CertificateVersioningServiceClient())
            {
                enumerator = client.GetCertificates().GetEnumerator();
            }

            return enumerator;
        }

        private static IEnumerator GetCertificatesFromConfiguration()
        {
            return configuration.Certificates.GetEnumerator();
        }

        /// <summary>
        /// Works on a copy loaded from message.OuterXml, so the caller's document is unchanged. One
        /// key and IV are generated per call and shared by every item, so their RSA-encrypted forms
        /// are computed once and written into each item. Items with no Content descendant are left
        /// as they were.
        /// </summary>
        internal static XmlDocument EncryptMessage(XmlDocument message)
        {
            try
            {
                var xmlEPrescription = new XmlDocument();
                // A new RijndaelManaged uses its defaults: a random 256-bit key, 128-bit blocks, a
                // random 16-byte IV, CBC mode and PKCS7 padding.
                RijndaelManaged myRijndael = GetCryptoManager();

                ICryptoTransform encryptor = myRijndael.CreateEncryptor();
                var keystring = EncryptSessionKeyItems(myRijndael.Key);
                var ivstring = EncryptSessionKeyItems(myRijndael.IV);
                // Read once before the items are processed, so every item records the version of
                // the same default certificate that wrapped the key.
                var certificateversionstring = CurrentVersion;

                xmlEPrescription.LoadXml(message.OuterXml);
                
                XmlNode itemsNode = xmlEPrescription.SelectSingleNode(".//*[local-name()='ePrescription']/*[local-name()='Items']");
                
                if (itemsNode != null)
                {
                    foreach (XmlNode item in itemsNode.ChildNodes)
                    {
                        var content = item.SelectSingleNode(".//*[local-name() = 'Content']");
                        var ms = new MemoryStream();
                        
                        var encStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                  
                        if (content != null)
                        {
                            // The order is UTF-8 bytes of the inner XML, then compression, then
                            // encryption, then base64. DecryptMessage undoes these steps in
                            // reverse.
                            var compressedBytes = CompressionHelper.Compress(Encoding.UTF8.GetBytes(content.InnerXml));
                            encStream.Write(compressedBytes, 0, compressedBytes.Length);
                            // FlushFinalBlock writes the padded last block into ms. For example,
                            // 40 compressed bytes are padded to 48 encrypted bytes.
                            encStream.FlushFinalBlock();
                            encStream.Close();
                            
                            var encryptedBytes = ms.ToArray();
                            ms.Close();
                      
                            // The base64 text replaces the original markup, so Content then holds
                            // a single text node.
                            content.InnerXml = System.Convert.ToBase64String(encryptedBytes);

                            // The Content lookup above searches all descendants, but
                            // InsertSessionKeyElement looks only at direct children, so a
                            // SessionKey is added only where Content is a direct child of the
                            // item.
                            InsertSessionKeyElement(xmlEPrescription, item, keystring, ivstring, certificateversionstring);
                            
                            compressedBytes = null;
                            encryptedBytes = null;
                        }
                    }
                }

                GC.Collect();                
                return xmlEPrescription;
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.ExecuteExceptionPolicy(ex, ErrorCodes.E99004, ErrorMessages.E99004,
                                                                 ServiceName.Default,
                                                                 ExceptionPolicyName.Default);
            }
        }

        /// <summary>
        /// Decrypts in place: the input document is modified and the same instance is returned.
        /// Every ePrescription element is processed, and items without a SessionKey/Key are skipped
        /// as unencrypted.
        /// </summary>
        internal static XmlDocument DecryptMessage(XmlDocument message)
        {
            try
            {
                XmlDocument xmlEPrescriptionDocument = message;

                XmlNodeList ePrescriptionNodeList = xmlEPrescriptionDocument.SelectNodes(".//*[local-name()='ePrescription']");

                if (ePrescriptionNodeList != null && ePrescriptionNodeList.Count > 0 )
                {
                
                    foreach(XmlNode eprescription in ePrescriptionNodeList)
                    {
                        XmlNode itemsNode = eprescription.SelectSingleNode(".//*[local-name()='Items']");

                        if (itemsNode == null)
                            continue;

                        foreach (XmlNode item in itemsNode.ChildNodes)
                        {
                            var keyNode = item.SelectSingleNode(".//*[local-name()='SessionKey']/*[local-name()='Key']");
                            var ivNode = item.SelectSingleNode(".//*[local-name()='SessionKey']/*[local-name()='IV']");
                            var certificateVersionNode = item.SelectSingleNode(".//*[local-name()='SessionKey']/*[local-name()='CertificateVersion']");
                         
                            // Only Key is checked. An item that has Key but lacks IV,
                            // CertificateVersion or Content fails with a NullReferenceException,
                            // which becomes the E99007 policy exception.
                            if (keyNode == null)
                                continue;

                            // Each item builds its own decryptor from its own SessionKey, so items
                            // wrapped under different certificate versions can be mixed in one
                            // message.
                            ICryptoTransform decryptor = GetDecryptor(keyNode.InnerText, ivNode.InnerText, certificateVersionNode.InnerText);
                         
                            XmlNode content = item.SelectSingleNode(".//*[local-name()='Content']");
                            var contentstring = content.InnerText;

                            var ms = new MemoryStream(Convert.FromBase64String(contentstring));
                          
                            var encStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
                          
                            // Padding makes the plaintext shorter than the ciphertext, so
                            // ms.Length is an upper bound. The array is trimmed to the count the
                            // single Read returns; for example, 48 encrypted bytes give between 32
                            // and 47 plaintext bytes.
                            var inData = new Byte[ms.Length];
                          
                            Array.Resize(ref inData, encStream.Read(inData, 0, inData.Length));

                            var originalDataBytes = CompressionHelper.Decompress(inData);
                         
                            // The restored text is assigned as InnerXml, so it is parsed back into
                            // child elements.
                            content.InnerXml = Encoding.UTF8.GetString(originalDataBytes);

                            inData = null;
                            originalDataBytes = null;
                            ms.Close();
                            encStream.Clear();
                        }
                    }
                }

                GC.Collect();
                return xmlEPrescriptionDocument;
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.ExecuteExceptionPolicy(ex, ErrorCodes.E99007, ErrorMessages.E99007,
                                                                 ServiceName.Default, 
                                                                 ExceptionPolicyName.Default);
            }
        }

        #region session key operations

        /// <summary>
        /// Removes any SessionKey already on the item and inserts a new one directly before
        /// Content. Its Key, IV and CertificateVersion children are created in the document
        /// element's namespace, and DecryptMessage finds them by local name.
        /// </summary>
        private static void InsertSessionKeyElement(XmlDocument eprescription, XmlNode item, string keystring, string ivstring, string certificateversionstring )
        {
            var content = item.SelectSingleNode("./*[local-name()='Content']");

            if (content != null)
            {
                var existingSessionKey = item.SelectSingleNode("./*[local-name()='SessionKey']");

                if (existingSessionKey != null)
                    item.RemoveChild(existingSessionKey); 

                var sessionKey = eprescription.CreateElement("SessionKey", eprescription.DocumentElement.NamespaceURI);
                var key = eprescription.CreateElement("Key", eprescription.DocumentElement.NamespaceURI);
                var iv = eprescription.CreateElement("IV", eprescription.DocumentElement.NamespaceURI);
                var certificateversion = eprescription.CreateElement("CertificateVersion", eprescription.DocumentElement.NamespaceURI);

                key.InnerText = keystring;
                iv.InnerText = ivstring;
                certificateversion.InnerText = certificateversionstring;

                sessionKey.AppendChild(key);
                sessionKey.AppendChild(iv);
                sessionKey.AppendChild(certificateversion);

                item.InsertBefore(sessionKey, content);
            }
        }

        #endregion

        #region message encryption / decryption operations

        private static ICryptoTransform GetEncryptor()
        {
            RijndaelManaged myRijndael = GetCryptoManager();

            ICryptoTransform encryptor = myRijndael.CreateEncryptor();
            return encryptor;
        }

        /// <summary>
        /// Key and IV are RSA-decrypted with the private key of the certificate for the recorded
        /// version. They are then set on a fresh Rijndael instance whose other defaults match the
        /// one used to encrypt.
        /// </summary>
        private static ICryptoTransform GetDecryptor(string key, string iv, string certificateversion)
        {
            RijndaelManaged myRijndael = GetCryptoManager();

            myRijndael.Key = DecryptSessionKeyItems(key, certificateversion);
            myRijndael.IV = DecryptSessionKeyItems(iv, certificateversion);

            ICryptoTransform decryptor = myRijndael.CreateDecryptor();

            return decryptor;
        }

        private static RijndaelManaged GetCryptoManager()
        {
            var myRijndael = new RijndaelManaged();
            return myRijndael;
        }

        #endregion 

        #region session key encryption / decryption operations

        /// <summary>
        /// Wraps a key or IV with the default certificate's public key. The false argument selects
        /// PKCS#1 v1.5 padding rather than OAEP, and base64 lets the result sit in XML text.
        /// </summary>
        private static string EncryptSessionKeyItems(byte[] item)
        {
            string encryptedItem;
            
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(Currentx509Certificate.PublicKey.Key.ToXmlString(false));
            encryptedItem = System.Convert.ToBase64String(rsa.Encrypt(item, false)); 
            item = null;
            
            return encryptedItem;
        }

        /// <summary>
        /// Must use the same padding flag as EncryptSessionKeyItems. The certificate's private key
        /// must be exportable, because ToXmlString(true) exports the private parameters.
        /// </summary>
        private static byte[] DecryptSessionKeyItems(string item, string certificateversion)
        {
            var rsa = new RSACryptoServiceProvider();
            var certificate = GetCertificateByVersion(certificateversion);
            rsa.FromXmlString(certificate.PrivateKey.ToXmlString(true));
            return rsa.Decrypt(System.Convert.FromBase64String(item), false); 
        }

        #endregion 

        /// <summary>
        /// Searches by thumbprint in the store name and location from configuration, and
        /// LoadCertificates treats a null result as a missing certificate.
        /// </summary>
        private static X509Certificate2 Getx509Certificate(string thumbprint)
        {
            return CertificateHelper.GetCertificateFromWindowsStore(thumbprint, configuration.StoreName, configuration.StoreLocation);                
        }                
    }
}
