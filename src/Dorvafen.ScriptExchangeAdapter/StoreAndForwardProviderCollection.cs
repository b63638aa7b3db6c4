/*
 * Gives typed, by-name access to the configured store-and-forward providers.
 */
namespace Dorvafen.ScriptExchangeAdapter {
    using System.Configuration.Provider;
    
    
    public class StoreAndForwardProviderCollection : ProviderCollection {
        /// <summary>
        /// Hides the base indexer to cast the result to StoreAndForwardProvider, so an unknown name
        /// gives null.
        /// </summary>
        public new StoreAndForwardProvider this[string name] {
            get {
                return ((StoreAndForwardProvider)(base[name]));
            }
        }
    }
}
