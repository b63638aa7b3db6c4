/*
 * Defines the store and forward contract: persisting adapter messages, logging activity, and later
 * forwarding them upstream. Only the members marked OperationContract are exposed over WCF. The
 * rest can be called only in-process.
 */
using System;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;

namespace Dorvafen.ScriptExchangeAdapter
{
    [ServiceContract(Namespace = "http://dorvafen.com.au/integration/v1")]
    public interface IStoreAndForward
    {
        [FaultContract(typeof(ServiceFault))]
        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:StoreMessage:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:StoreMessage:v1:Response")]
        void StoreMessage(DorvafenAdapterMessage message, String messageType, String conversationId, String destinationId);

        /// <summary>
        /// The file provider writes errorMessage into the log only for SendFailed.
        /// </summary>
        void LogActivity(String prescriptionScid, String prescriptionGuid, ActivityType activityType, String filename, String errorMessage);

        Boolean IsMessagesToForward();

        Boolean IsDorvafenGatewayAvailable(String senderNo);

        /// <summary>
        /// In the file provider, a forward run stops at the first message whose sender's gateway
        /// fails the availability check, and later files wait for the next run.
        /// </summary>
        void ForwardMessages();

        /// <summary>
        /// The file provider fills this value from the required intervalInSeconds setting.
        /// </summary>
        Int32 IntervalInSeconds { get; set; }

        [FaultContract(typeof(ServiceFault))]
        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:GetMessageStorePath:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:GetMessageStorePath:v1:Response")]
        String GetMessageStorePath();

        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:GetErrorStorePath:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:GetErrorStorePath:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        String GetErrorStorePath();

        [OperationContract(Action = "urn:Dorvafen:Adapter:StoreAndForward:GetLogStorePath:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:StoreAndForward:GetLogStorePath:v1:Response")]
        [FaultContract(typeof(ServiceFault))]
        String GetLogStorePath();
    }
}
