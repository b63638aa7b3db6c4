namespace Dorvafen.ScriptExchangeAdapter.DorvafenGateway {
    using Dorvafen.ScriptExchange.DataContracts;
    using System.Collections.Generic;
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class InterfaceServiceClient : System.ServiceModel.ClientBase<Dorvafen.ScriptExchangeAdapter.DorvafenGateway.IInterfaceService>, Dorvafen.ScriptExchangeAdapter.DorvafenGateway.IInterfaceService {
        
        public InterfaceServiceClient() {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InterfaceServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Collections.Generic.List<Dorvafen.ScriptExchange.DataContracts.PingResult> Ping() {
            return base.Channel.Ping();
        }
        
        public Dorvafen.ScriptExchange.DataContracts.OperationResult AdapterVersionAudit(string entityId, AdapterVersion adapterVersionInformation) {
            return base.Channel.AdapterVersionAudit(entityId, adapterVersionInformation);  
        }
        
        public Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage ReceiveDorvafenMessage(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage requestMessage) {
            return base.Channel.ReceiveDorvafenMessage(requestMessage);
        }
    }
}
