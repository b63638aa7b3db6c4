// Stand-in for the Dorvafen gateway: answers Ping, records adapter version audits and holds ePrescription payloads
// in memory by their SCID.
namespace Dorvafen.Gateway.Stub
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Xml;
    using Dorvafen.ScriptExchange.DataContracts;
    using Dorvafen.ScriptExchangeAdapter.DorvafenGateway;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class GatewayService : IInterfaceService
    {
        private const string NewPrescription = "DORVAFEN001";
        private readonly Dictionary<string, string> prescriptions = new Dictionary<string, string>();

        /// <summary>
        /// The adapter versions reported, by entity
        /// </summary>
        public Dictionary<string, AdapterVersion> AuditedVersions { get; } = new Dictionary<string, AdapterVersion>();

        public List<PingResult> Ping()
        {
            return new List<PingResult> { new PingResult("Dorvafen Gateway", true) };
        }

        public OperationResult AdapterVersionAudit(string entityId, AdapterVersion adapterVersionInformation)
        {
            if (adapterVersionInformation == null || String.IsNullOrEmpty(adapterVersionInformation.VersionNo))
                return new OperationResult
                {
                    Status = OperationResultType.Failed,
                    ErrorList = new List<OperationError> { new OperationError("E10003", "The adapter version information is missing.") }
                };

            AuditedVersions[entityId] = adapterVersionInformation;
            Console.WriteLine("Adapter version audit: entity {0} runs {1} {2} on base {3}", entityId,
                adapterVersionInformation.AssemblyName, adapterVersionInformation.VersionNo, adapterVersionInformation.BaseVersionNo);
            return new OperationResult { Status = OperationResultType.Succeeded, ErrorList = new List<OperationError>() };
        }

        public DorvafenAdapterMessage ReceiveDorvafenMessage(DorvafenAdapterMessage requestMessage)
        {
            var request = new XmlDocument();
            request.LoadXml(requestMessage.Payload);
            string scid = request.SelectSingleNode("//*[local-name()='SCID']").InnerText;
            string held;
            bool isHeld = prescriptions.TryGetValue(scid, out held);

            XmlDocument answer;
            if (requestMessage.Header.MessageType == NewPrescription && isHeld)
                answer = Refuse(request, "E10001", String.Format("A prescription with the SCID {0} is already held.", scid));
            else if (requestMessage.Header.MessageType != NewPrescription && !isHeld)
                answer = Refuse(request, "E10002", String.Format("No prescription is held under the SCID {0}.", scid));
            else
            {
                if (!isHeld)
                    prescriptions[scid] = held = requestMessage.Payload;

                answer = new XmlDocument();
                answer.LoadXml(held);
                AddOperationResult(answer, OperationResultType.Succeeded);
            }

            var header = requestMessage.Header;
            return new DorvafenAdapterMessage
            {
                Header = new DorvafenAdapterMessageHeader(header.MessageType, header.Receiver.OrganisationID, header.Sender.OrganisationID,
                    Guid.NewGuid().ToString(), header.ConversationID),
                Payload = answer.OuterXml
            };
        }

        private static XmlDocument Refuse(XmlDocument request, string code, string description)
        {
            XmlElement errorList = AddOperationResult(request, OperationResultType.Failed);
            XmlElement error = AddElement(errorList, "OperationError", null);
            AddElement(error, "Code", code);
            AddElement(error, "Description", description);
            return request;
        }

        /// <summary>
        /// Adds the OperationResult element, Status then ErrorList, under the root element; returns its ErrorList
        /// </summary>
        private static XmlElement AddOperationResult(XmlDocument document, OperationResultType status)
        {
            XmlElement operationResult = AddElement(document.DocumentElement, "OperationResult", null);
            AddElement(operationResult, "Status", status.ToString());
            return AddElement(operationResult, "ErrorList", null);
        }

        private static XmlElement AddElement(XmlElement parent, string name, string text)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name, parent.OwnerDocument.DocumentElement.NamespaceURI);
            if (text != null)
                element.InnerText = text;
            parent.AppendChild(element);
            return element;
        }
    }
}
