/*
 * Gives static access to the store and forward providers configured in the storeAndForward
 * section. The static constructor loads them once, before first use. If loading throws, every
 * later access to this type fails with a TypeInitializationException.
 */
using System;
using System.Configuration;
using System.Runtime.Remoting.Messaging;
using System.Web.Configuration;

namespace Dorvafen.ScriptExchangeAdapter
{
    public class StoreAndForwardManager
    {
        #region Initialise and createinstance

        static StoreAndForwardManager()
        {
            Initialize();
        }

        /// <summary>
        /// Initialises the store and forward provider and check out for the default
        /// </summary>
        private static void Initialize()
        {
            var sfConfig = (StoreAndForwardConfiguration)ConfigurationManager.GetSection("storeAndForward");

            if (sfConfig == null)
            {
                throw new ConfigurationErrorsException("StoreAndForward configuration section is not set correctly.");
            }

            providers = new StoreAndForwardProviderCollection();
            // Each configured provider is created and initialised here. For the file provider, a
            // missing messageStorePath or intervalInSeconds setting throws at this point.
            ProvidersHelper.InstantiateProviders(sfConfig.Providers, providers, typeof(StoreAndForwardProvider));
            // After this call the collection can no longer be changed.
            providers.SetReadOnly();

            // Provider is usable only if this lookup yields an instance, and otherwise the check
            // below aborts initialisation.
            defaultProvider = providers[sfConfig.Default];

            if (defaultProvider == null)
                throw new Exception("defaultProvider");
        }
        #endregion

        #region Properties

        public static StoreAndForwardProvider Provider
        {
            get { return defaultProvider; }
        }

        public static StoreAndForwardProviderCollection Providers
        {
            get { return providers; }
        }

        #endregion

        #region Private members

        private static StoreAndForwardProvider defaultProvider;
        private static StoreAndForwardProviderCollection providers;
        #endregion
    }
}
