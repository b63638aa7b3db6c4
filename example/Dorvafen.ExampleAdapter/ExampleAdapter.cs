/*
 * Hosts one shared ExampleAdapter instance as a WCF service and prints each endpoint's contract
 * and address. For each message the base class passes to ProcessMessage, it loads the payload as
 * XML and decrypts it. It then writes the message type, sender and decrypted XML to the console.
 * It returns the document, marked succeeded, under the unchanged header.
 */
namespace Dorvafen.ExampleAdapter
{
    using System;
    using System.ServiceModel;
    using System.Threading;
    using System.Xml;
    using Dorvafen.ScriptExchange.DataContracts;
    using Dorvafen.ScriptExchangeAdapter;

    /// <summary>
    /// An example vendor adapter: the base class does the work; a message from the gateway is decrypted,
    /// written to the console and answered as processed
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ExampleAdapter : ScriptExchangeAdapterBaseClass
    {
        public static void Main()
        {
            // Passing an instance to ServiceHost requires InstanceContextMode.Single. With
            // ConcurrencyMode.Multiple, several calls may run on this one object at the same time.
            var host = new ServiceHost(new ExampleAdapter());
            host.Open();
            foreach (var endpoint in host.Description.Endpoints)
                Console.WriteLine("Example adapter: {0} at {1}", endpoint.Contract.Name, endpoint.Address);
            // Blocks the main thread for good so the opened host keeps serving until the process
            // is ended.
            Thread.Sleep(Timeout.Infinite);
        }

        protected override DorvafenAdapterMessage ProcessMessage(DorvafenAdapterMessage message)
        {
            var prescription = new XmlDocument();
            prescription.LoadXml(message.Payload);
            // Decryption replaces the loaded document, so the console line and the reply are built
            // from the decrypted XML.
            prescription = DecryptMessage(prescription);
            Console.WriteLine("{0} from {1}: {2}", message.Header.MessageType, message.Header.Sender.OrganisationID, prescription.OuterXml);

            SetOperationResult(ref prescription, OperationResultType.Succeeded);
            return new DorvafenAdapterMessage { Header = message.Header, Payload = prescription.OuterXml };
        }
    }
}
