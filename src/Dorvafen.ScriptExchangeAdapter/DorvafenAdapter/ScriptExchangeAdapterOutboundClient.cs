namespace Dorvafen.ScriptExchangeAdapter.DorvafenAdapter {
    using System;
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class ScriptExchangeAdapterOutboundClient : System.ServiceModel.ClientBase<Dorvafen.ScriptExchangeAdapter.DorvafenAdapter.IScriptExchangeAdapterOutbound>, Dorvafen.ScriptExchangeAdapter.DorvafenAdapter.IScriptExchangeAdapterOutbound {
        
        public ScriptExchangeAdapterOutboundClient() {
        }
        
        public ScriptExchangeAdapterOutboundClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ScriptExchangeAdapterOutboundClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScriptExchangeAdapterOutboundClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScriptExchangeAdapterOutboundClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string GenerateSCID() {
            return base.Channel.GenerateSCID();
        }
        
        public string GenerateSCIDWithSenderId(string senderid) {
            return base.Channel.GenerateSCIDWithSenderId(senderid);
        }
        
        public Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage SendDorvafenMessage(object message, string messagetype, System.Guid conversationid, string destinationid) {
            return base.Channel.SendDorvafenMessage(message, messagetype, conversationid, destinationid);
        }
        
        public Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, System.Guid conversationid, string senderid, string destinationid) {
            return base.Channel.SendDorvafenMessageWithSenderId(message, messagetype, conversationid, senderid, destinationid);
        }
        
        public Dorvafen.ScriptExchange.DataContracts.PingResult[] Ping() {
            return base.Channel.Ping();
        }
        
        public Dorvafen.ScriptExchange.DataContracts.PingResult[] PingWithSenderId(string senderId) {
            return base.Channel.PingWithSenderId(senderId);
        }
    }
}
