using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Xml;
using Dorvafen.Gateway.Stub;
using Dorvafen.ScriptExchange.DataContracts;

namespace Dorvafen.ScriptExchangeAdapter.Tests
{
    /// <summary>
    /// The services of a test, hosted in-process on the addresses of App.config: the store-and-forward service as its program
    /// starts it, one adapter for both of its contracts, and the gateway stand-in; the store's folders are emptied
    /// </summary>
    public sealed class ServiceHosts : IDisposable
    {
        public static readonly TestAdapter Adapter = new TestAdapter();
        private readonly List<ServiceHost> hosts = new List<ServiceHost>();

        public ServiceHosts(bool adapter = true, bool gateway = true)
        {
            hosts.Add(Dorvafen.StoreAndForward.Service.Program.Start());
            foreach (string folder in new[] { Store.MessageStorePath, Store.ErrorStorePath, Store.LogStorePath })
                foreach (string file in Directory.GetFiles(folder))
                    File.Delete(file);

            if (adapter)
                Open(new ServiceHost(Adapter));
            if (gateway)
                Open(new ServiceHost(Gateway));
        }

        /// <summary>
        /// Property initializers run before the constructor body, so Gateway exists when the
        /// constructor hosts it.
        /// </summary>
        public GatewayService Gateway { get; } = new GatewayService();

        public static StoreAndForwardProvider Store
        {
            get { return StoreAndForwardManager.Provider; }
        }

        public static XmlNodeList LogEntries(string activityType)
        {
            var log = new XmlDocument();
            // Reads only the first file in the log folder and selects the activities whose
            // ActivityType equals the given text.
            log.LoadXml(File.ReadAllText(Directory.GetFiles(Store.LogStorePath)[0]));
            return log.SelectNodes("/Activities/Activity[ActivityType='" + activityType + "']");
        }

        public static DorvafenAdapterMessage Message(string scid, string messageType)
        {
            return new DorvafenAdapterMessage
            {
                Header = new DorvafenAdapterMessageHeader(messageType, "12345", "99999", Guid.NewGuid().ToString(), Guid.NewGuid().ToString()),
                Payload = TestAdapter.EPrescription(scid).Replace("<GUID></GUID>", "<GUID>" + Guid.NewGuid() + "</GUID>")
            };
        }

        private void Open(ServiceHost host)
        {
            host.Open();
            hosts.Add(host);
        }

        public void Dispose()
        {
            // Closes the gateway and adapter before the store-and-forward service, the reverse of
            // the order they were opened in.
            hosts.Reverse();
            foreach (ServiceHost host in hosts)
                host.Close();
        }
    }
}
