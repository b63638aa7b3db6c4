namespace Dorvafen.ScriptExchangeAdapter
{
    using System.Configuration;

    /// <summary>
    /// Configuration section that lists the store-and-forward providers and names the one to use by
    /// default.
    /// </summary>
    public class StoreAndForwardConfiguration : ConfigurationSection
    {
        #region Constructors & destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreAndForwardConfiguration"/> class.
        /// </summary>
        public StoreAndForwardConfiguration() : base() { }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the providers.
        /// </summary>
        /// <value>The providers.</value>
        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            get { return (ProviderSettingsCollection)base["providers"]; }
        }
       
        /// <summary>
        /// Gets or sets the default provider name.
        /// </summary>
        /// <value>The default provider name.</value>
        [ConfigurationProperty("default", DefaultValue = "StoreAndForwardFileProvider")]
        public string Default
        {
            // Falls back to "StoreAndForwardFileProvider" when the default attribute is omitted
            // from the section.
            get { return (string)base["default"]; }
            set { base["default"] = value; }
        }

        #endregion
    }
}
