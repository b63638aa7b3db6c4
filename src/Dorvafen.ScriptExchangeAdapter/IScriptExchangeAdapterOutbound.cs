/*
 * Declares the WCF contract for outbound adapter operations: generating SCIDs, sending messages
 * with or without an explicit sender, pinging, and reporting the adapter version. Each operation
 * pairs an explicit Action and ReplyAction with a ServiceFault fault contract.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;

namespace Dorvafen.ScriptExchangeAdapter
{
    /// <summary>
    /// The namespace and each explicit Action/ReplyAction string make up the wire contract, so
    /// changing one stops existing callers' messages from matching an operation.
    /// </summary>
    [ServiceContract(Namespace = "http://dorvafen.com.au/integration/v1")]
    public interface IScriptExchangeAdapterOutbound
    {
        /// <summary>
        /// The ServiceFault fault contract lets a failure reach the caller as
        /// FaultException&lt;ServiceFault&gt;, and the store and forward provider branches on its
        /// Detail.Code.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        String GenerateSCID();

        [FaultContract(typeof(ServiceFault))]
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Response")]
        String GenerateSCIDWithSenderId(String senderid);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Response")]
        DorvafenAdapterMessage SendDorvafenMessage(Object message, String messagetype, Guid conversationid, String destinationid);

        /// <summary>
        /// The store and forward provider forwards stored messages through this variant, passing
        /// the sender and receiver organisation IDs from the stored header. It converts the
        /// header's ConversationID string with new Guid, which throws on text that is not a GUID.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        DorvafenAdapterMessage SendDorvafenMessageWithSenderId(Object message, String messagetype, Guid conversationid, String senderid, String destinationid);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:Ping:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:Ping:v1:Response")]
        List<PingResult> Ping();

        /// <summary>
        /// Through the generated client's operation of the same name, the store and forward
        /// provider treats the gateway as available only when at least two results come back and
        /// every one of them succeeded.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        List<PingResult> PingWithSenderId(String senderId);

        [FaultContract(typeof(ServiceFault))]
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GetAdapterVersion:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GetAdapterVersion:v1:Response")]
        AdapterVersion GetAdapterVersion();
    }
}
