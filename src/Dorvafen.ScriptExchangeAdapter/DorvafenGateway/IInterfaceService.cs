using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Collections.Generic;
using Dorvafen.ScriptExchange.DataContracts;

namespace Dorvafen.ScriptExchangeAdapter.DorvafenGateway
{
	[ServiceContract(Namespace="http://dorvafen.com.au/integration/v1", ConfigurationName="DorvafenGateway.IInterfaceService")]
	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	public interface IInterfaceService
	{
		
		[OperationContract(Action="urn:Dorvafen:Gateway:Ping:v1:Request", ReplyAction="urn:Dorvafen:Gateway:Ping:v1:Response")]
		[FaultContract(typeof(ServiceFault), Action="http://dorvafen.com.au/integration/v1/IInterfaceService/PingServiceFaultFault", Name="ServiceFault")]
		List<PingResult> Ping();
		
		[OperationContract(Action="urn:Dorvafen:Gateway:AdapterVersionAudit:v1:Request", ReplyAction="urn:Dorvafen:Gateway:AdapterVersionAudit:v1:Response")]
		[FaultContract(typeof(ServiceFault), Action="http://dorvafen.com.au/integration/v1/IInterfaceService/AdapterVersionAuditServiceFaultFault", Name="ServiceFault")]
		OperationResult AdapterVersionAudit(string entityId, AdapterVersion adapterVersionInformation);
		
		[OperationContract(Action="urn:Dorvafen:Gateway:ReceiveDorvafenMessage:v1:Request", ReplyAction="urn:Dorvafen:Gateway:ReceiveDorvafenMessage:v1:Response")]
		[FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IInterfaceService/ReceiveDorvafenMessageServiceFaultFault", Name = "ServiceFault")]
		DorvafenAdapterMessage ReceiveDorvafenMessage(DorvafenAdapterMessage requestMessage);
	}
}
