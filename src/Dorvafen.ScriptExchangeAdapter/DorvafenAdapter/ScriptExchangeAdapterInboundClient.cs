namespace Dorvafen.ScriptExchangeAdapter.DorvafenAdapter {
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class ScriptExchangeAdapterInboundClient : System.ServiceModel.ClientBase<Dorvafen.ScriptExchangeAdapter.DorvafenAdapter.IScriptExchangeAdapterInbound>, Dorvafen.ScriptExchangeAdapter.DorvafenAdapter.IScriptExchangeAdapterInbound {
        
        public ScriptExchangeAdapterInboundClient() {
        }
        
        public ScriptExchangeAdapterInboundClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ScriptExchangeAdapterInboundClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScriptExchangeAdapterInboundClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScriptExchangeAdapterInboundClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage ReceiveDorvafenMessage(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage message) {
            return base.Channel.ReceiveDorvafenMessage(message);
        }
    }
}
