using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;

namespace Dorvafen.ScriptExchangeAdapter.StoreAndForward
{
	[ServiceContract(Namespace="http://dorvafen.com.au/integration/v1", ConfigurationName="StoreAndForward.IStoreAndForward")]
	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	internal interface IStoreAndForward
	{
		
		[OperationContract(Action="urn:Dorvafen:Adapter:StoreAndForward:StoreMessage:v1:Request", ReplyAction="urn:Dorvafen:Adapter:StoreAndForward:StoreMessage:v1:Response")]
		[FaultContract(typeof(ServiceFault), Action="http://dorvafen.com.au/integration/v1/IStoreAndForward/StoreMessageServiceFaultFault", Name="ServiceFault")]
		void StoreMessage(DorvafenAdapterMessage message, string messageType, string conversationId, string destinationId);
	}
}
