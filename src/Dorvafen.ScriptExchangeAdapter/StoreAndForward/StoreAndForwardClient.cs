#pragma warning disable 1591

namespace Dorvafen.ScriptExchangeAdapter.StoreAndForward {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    internal class StoreAndForwardClient : System.ServiceModel.ClientBase<IStoreAndForward>, IStoreAndForward {
        
        public StoreAndForwardClient() {
        }
        
        public StoreAndForwardClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public StoreAndForwardClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StoreAndForwardClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StoreAndForwardClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void StoreMessage(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage message, string messageType, string conversationId, string destinationId) {
            base.Channel.StoreMessage(message, messageType, conversationId, destinationId);
        }
    }
}

#pragma warning restore 1591
