/*
 * Reads the "serviceProviderIdentity" configuration section. It holds the valid service providers,
 * each with an entity ID, a health identity code, an optional thumbprint and a default flag, plus
 * settings for where their certificates are kept. The store type defaults to StoreProvider, with
 * store name and location enums defaulting to My and CurrentUser. The store path and password have
 * no defaults.
 */
namespace Dorvafen.ScriptExchange.DataContracts.ServiceProviderInformation
{
    using System.Configuration;
    using System.Security.Cryptography.X509Certificates;
    using Dorvafen.ScriptExchange.Common;

    /// <summary>
    /// The "serviceProviderIdentity" section: the service providers that the adapter sends for, and where their certificates are kept
    /// </summary>
    public class ServiceProviderIdentityConfigurationSection : ConfigurationSection
    {
        public static ServiceProviderIdentityConfigurationSection Settings
        {
            // Returns null when the section is absent from configuration.
            get { return (ServiceProviderIdentityConfigurationSection)ConfigurationManager.GetSection("serviceProviderIdentity"); }
        }

        [ConfigurationProperty("validServiceProviders")]
        public ConfigurationElementCollection<ServiceProviderIdentityElement> ValidServiceProviders
        {
            get { return (ConfigurationElementCollection<ServiceProviderIdentityElement>)base["validServiceProviders"]; }
        }

        [ConfigurationProperty("defaultStoreName", DefaultValue = StoreName.My)]
        public StoreName DefaultStoreName
        {
            get { return (StoreName)base["defaultStoreName"]; }
        }

        [ConfigurationProperty("defaultStoreLocation", DefaultValue = StoreLocation.CurrentUser)]
        public StoreLocation DefaultStoreLocation
        {
            get { return (StoreLocation)base["defaultStoreLocation"]; }
        }

        [ConfigurationProperty("defaultStoreType", DefaultValue = StoreType.StoreProvider)]
        public StoreType DefaultStoreType
        {
            get { return (StoreType)base["defaultStoreType"]; }
        }

        /// <summary>
        /// StorePath and StorePassword declare no DefaultValue and are not required, so a
        /// configuration may omit them.
        /// </summary>
        [ConfigurationProperty("storePath")]
        public string StorePath
        {
            get { return (string)base["storePath"]; }
        }

        [ConfigurationProperty("storePassword")]
        public string StorePassword
        {
            get { return (string)base["storePassword"]; }
        }
    }

    public class ServiceProviderIdentityElement : ConfigurationElement
    {
        /// <summary>
        /// Entity ID and health identity code are required on every provider. Thumbprint is
        /// optional, so a provider may have no certificate thumbprint configured.
        /// </summary>
        [ConfigurationProperty("entityID", IsRequired = true)]
        public string EntityID
        {
            get { return (string)base["entityID"]; }
        }

        [ConfigurationProperty("healthIdentityCode", IsRequired = true)]
        public string HealthIdentityCode
        {
            get { return (string)base["healthIdentityCode"]; }
        }

        [ConfigurationProperty("thumbprint")]
        public string Thumbprint
        {
            get { return (string)base["thumbprint"]; }
        }

        /// <summary>
        /// Nothing here enforces that only one provider is marked default.
        /// </summary>
        [ConfigurationProperty("isDefault", DefaultValue = false)]
        public bool IsDefault
        {
            get { return (bool)base["isDefault"]; }
        }
    }

    /// <summary>
    /// Where the certificates of the service providers are kept
    /// </summary>
    public enum StoreType
    {
        StoreProvider,
        PKIStore
    }
}
