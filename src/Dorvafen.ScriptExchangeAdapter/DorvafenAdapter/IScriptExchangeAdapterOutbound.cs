using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;

namespace Dorvafen.ScriptExchangeAdapter.DorvafenAdapter
{
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [ServiceContract(Namespace = "http://dorvafen.com.au/integration/v1", ConfigurationName = "DorvafenAdapter.IScriptExchangeAdapterOutbound")]
    public interface IScriptExchangeAdapterOutbound
    {
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Response")]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/GenerateSCIDServiceFaultFault", Name = "ServiceFault")]
        string GenerateSCID();

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Response")]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/GenerateSCIDWithSenderIdServiceFaultFault", Name = "ServiceFault")]
        string GenerateSCIDWithSenderId(string senderid);

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Request",
            ReplyAction = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Response")]
        [ServiceKnownType(typeof(PingResult[]))]
        [ServiceKnownType(typeof(PingResult))]
        [ServiceKnownType(typeof(DorvafenAdapterMesssageStatus))]
        [ServiceKnownType(typeof(DorvafenAdapterServiceProvider))]
        [ServiceKnownType(typeof(DorvafenAdapterMessage))]
        [ServiceKnownType(typeof(DorvafenAdapterMessageHeader))]
        [ServiceKnownType(typeof(ServiceFault))]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/SendDorvafenMessageServiceFaultFault", Name = "ServiceFault")]
        DorvafenAdapterMessage SendDorvafenMessage(object message, string messagetype, Guid conversationid, string destinationid);

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Response")]
        [ServiceKnownType(typeof(PingResult[]))]
        [ServiceKnownType(typeof(PingResult))]
        [ServiceKnownType(typeof(DorvafenAdapterMesssageStatus))]
        [ServiceKnownType(typeof(DorvafenAdapterServiceProvider))]
        [ServiceKnownType(typeof(DorvafenAdapterMessage))]
        [ServiceKnownType(typeof(DorvafenAdapterMessageHeader))]
        [ServiceKnownType(typeof(ServiceFault))]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/SendDorvafenMessageWithSenderIdServiceFaultFault", Name = "ServiceFault")]
        DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, Guid conversationid, string senderid, string destinationid);

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:Ping:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:Ping:v1:Response")]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/PingServiceFaultFault", Name = "ServiceFault")]
        PingResult[] Ping();

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Response")]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/PingWithSenderIdServiceFaultFault", Name = "ServiceFault")]
        PingResult[] PingWithSenderId(string senderId);
    }
}
