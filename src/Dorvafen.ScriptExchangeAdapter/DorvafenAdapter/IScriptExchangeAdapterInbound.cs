namespace Dorvafen.ScriptExchangeAdapter.DorvafenAdapter {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://dorvafen.com.au/integration/v1", ConfigurationName="DorvafenAdapter.IScriptExchangeAdapterInbound")]
    public interface IScriptExchangeAdapterInbound {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Inbound:ReceiveDorvafenMessage:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Inbound:ReceiveDorvafenMessage:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterInbound/ReceiveDorvafenMessageServiceFaultFault", Name="ServiceFault")]
        Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage ReceiveDorvafenMessage(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage message);
    }
}
