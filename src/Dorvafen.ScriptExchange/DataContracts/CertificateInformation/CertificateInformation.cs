/*
 * Describes certificate versions both as a WCF data contract and as the "certificateInformation"
 * configuration section. Each configured element becomes a CertificateInformation through the
 * element constructor. That constructor copies the version, thumbprint and default flag but leaves
 * RawData and Certificate unset. The section also carries a versioning-service flag, a refresh
 * interval in hours and the name and location of the certificate store.
 */
namespace Dorvafen.ScriptExchange.DataContracts.CertificateInformation
{
    using System.Configuration;
    using System.Runtime.Serialization;
    using System.Security.Cryptography.X509Certificates;
    using Dorvafen.ScriptExchange.Common;

    /// <summary>
    /// A version of the certificate that encrypts the session keys of the messages
    /// </summary>
    [DataContract(Namespace = DataContractNamespace.Value)]
    public class CertificateInformation
    {
        public CertificateInformation()
        {
        }

        /// <summary>
        /// RawData and Certificate stay null here, so something else must fill them before they are
        /// used.
        /// </summary>
        public CertificateInformation(CertificateInformationConfigurationElement element)
        {
            Version = element.Version;
            Thumbprint = element.Thumbprint;
            IsDefault = element.IsDefault;
        }

        [DataMember(Order = 0)]
        public string Version { get; set; }

        [DataMember(Order = 1)]
        public string Thumbprint { get; set; }

        [DataMember(Order = 2)]
        public bool IsDefault { get; set; }

        /// <summary>
        /// The PFX data of the certificate, base64 encoded
        /// </summary>
        [DataMember(Order = 3)]
        public string RawData { get; set; }

        /// <summary>
        /// This property has no DataMember attribute, so the serializer ignores the loaded
        /// certificate. Only RawData carries the certificate in a message.
        /// </summary>
        public X509Certificate2 Certificate { get; set; }
    }

    /// <summary>
    /// The "certificateInformation" section: the certificate versions, or the versioning service that hands them out
    /// </summary>
    public class CertificateInformationConfiguration : ConfigurationSection
    {
        public static CertificateInformationConfiguration Settings
        {
            // GetSection returns null when the section is absent from configuration, so callers
            // then get null rather than the defaults.
            get { return (CertificateInformationConfiguration)ConfigurationManager.GetSection("certificateInformation"); }
        }

        [ConfigurationProperty("useVersioningService", DefaultValue = false)]
        public bool UseVersioningService
        {
            get { return (bool)base["useVersioningService"]; }
        }

        [ConfigurationProperty("intervalInHours", DefaultValue = 24)]
        public int IntervalInHours
        {
            get { return (int)base["intervalInHours"]; }
        }

        [ConfigurationProperty("storeName", DefaultValue = "My")]
        public string StoreName
        {
            get { return (string)base["storeName"]; }
        }

        /// <summary>
        /// Store name and location are plain strings here, unlike the enum-typed settings of the
        /// service provider section. They need parsing before a store is opened, and they default
        /// to My and CurrentUser.
        /// </summary>
        [ConfigurationProperty("storeLocation", DefaultValue = "CurrentUser")]
        public string StoreLocation
        {
            get { return (string)base["storeLocation"]; }
        }

        /// <summary>
        /// Holds the configured versions in file order. Nothing here checks that exactly one of
        /// them is marked isDefault.
        /// </summary>
        [ConfigurationProperty("certificates")]
        public ConfigurationElementCollection<CertificateInformationConfigurationElement> Certificates
        {
            get { return (ConfigurationElementCollection<CertificateInformationConfigurationElement>)base["certificates"]; }
        }
    }

    public class CertificateInformationConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// Version and thumbprint are required, so loading the configuration fails for any element
        /// that lacks either one.
        /// </summary>
        [ConfigurationProperty("version", IsRequired = true)]
        public string Version
        {
            get { return (string)base["version"]; }
        }

        [ConfigurationProperty("thumbprint", IsRequired = true)]
        public string Thumbprint
        {
            get { return (string)base["thumbprint"]; }
        }

        [ConfigurationProperty("isDefault", DefaultValue = false)]
        public bool IsDefault
        {
            get { return (bool)base["isDefault"]; }
        }
    }
}
