using System;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using Dorvafen.ScriptExchange.Common;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchangeAdapter.DorvafenAdapter;
using Xunit;

namespace Dorvafen.ScriptExchangeAdapter.Tests
{
    /// <summary>
    /// The adapter's operations, called as prescribing software calls them, on the test adapter hosted for both of its contracts
    /// </summary>
    public class AdapterServiceTests
    {
        /// <summary>
        /// Fails the test unless the call throws FaultException&lt;ServiceFault&gt;, and gives back
        /// the code from its detail, so checks compare codes rather than messages.
        /// </summary>
        private static string FaultCode(Action call)
        {
            return Assert.Throws<FaultException<ServiceFault>>(call).Detail.Code;
        }

        private static DorvafenAdapterMessage Send(ScriptExchangeAdapterOutboundClient client, string scid, string messageType = "DORVAFEN001")
        {
            return client.SendDorvafenMessage(TestAdapter.EPrescription(scid), messageType, Guid.NewGuid(), "99999");
        }

        [Fact]
        public void GenerateScidForEachConfiguredSender()
        {
            using (new ServiceHosts(gateway: false))
            using (var client = new ScriptExchangeAdapterOutboundClient())
            {
                // The default sender gives a leading A, entity 12345, then 12 uppercase letters or
                // digits, 18 characters in all. Sender 54321 gives a B prefix, and 77777, which is
                // not configured, gives fault E99027.
                Assert.Matches("^A12345[0-9A-Z]{12}$", client.GenerateSCID());
                Assert.Matches("^B54321[0-9A-Z]{12}$", client.GenerateSCIDWithSenderId("54321"));
                Assert.Equal(ErrorCodes.E99027, FaultCode(() => client.GenerateSCIDWithSenderId("77777")));
            }
        }

        [Fact]
        public void PingGivesTheAdaptersAndTheGatewaysResults()
        {
            using (new ServiceHosts())
            using (var client = new ScriptExchangeAdapterOutboundClient())
            {
                Assert.Equal(new[] { "ScriptExchange - 12345", "Dorvafen Gateway" }, client.Ping().Select(p => p.Name));
                PingResult[] results = client.PingWithSenderId("54321");
                Assert.Equal("ScriptExchange - 54321", results[0].Name);
                Assert.True(results.Length == 2 && results.All(p => p.IsSuccessful));
            }
        }

        [Fact]
        public void GetAdapterVersionReportsTheEntryAssemblyBesideTheLibrary()
        {
            using (new ServiceHosts(gateway: false))
            {
                // "*" lets ChannelFactory take the client endpoint that App.config configures for
                // this contract.
                var factory = new ChannelFactory<IScriptExchangeAdapterOutbound>("*");
                AdapterVersion version = factory.CreateChannel().GetAdapterVersion();
                factory.Close();

                // This test assembly is the entry assembly because TestAdapter's static
                // constructor runs its Main. IsInherited holds because TestAdapter derives from
                // the base class, whose assembly gives BaseVersionNo.
                Assert.Equal("Dorvafen.ScriptExchangeAdapter.Tests", version.AssemblyName);
                Assert.Equal(typeof(AdapterServiceTests).Assembly.GetName().Version.ToString(), version.VersionNo);
                Assert.True(version.IsInherited);
                Assert.Equal(typeof(ScriptExchangeAdapterBaseClass).Assembly.GetName().Version.ToString(), version.BaseVersionNo);
            }
        }

        [Fact]
        public void SendDorvafenMessageComesBackDecryptedAndSucceeded()
        {
            using (new ServiceHosts())
            using (var client = new ScriptExchangeAdapterOutboundClient())
            {
                string scid = client.GenerateSCID();
                var answer = new XmlDocument();
                answer.LoadXml(Send(client, scid).Payload);

                // The test expects a non-empty GUID where EPrescription sends an empty one. It
                // expects CreatedDate 2026-12-01, the first item's PrescriptionDate, not the
                // 2026-01-01 that was sent. A readable drug name means the content came back
                // decrypted.
                Assert.Equal(scid, answer.SelectSingleNode("/ePrescription/SCID").InnerText);
                Assert.Equal("Succeeded", answer.SelectSingleNode("/ePrescription/OperationResult/Status").InnerText);
                Assert.True(Guid.Parse(answer.SelectSingleNode("/ePrescription/GUID").InnerText) != Guid.Empty);
                Assert.Equal("2026-12-01", answer.SelectSingleNode("/ePrescription/CreatedDate").InnerText);
                Assert.Equal("Amoxicillin 500mg", answer.SelectSingleNode("//Item/Content/PrescribedItem/Drug").InnerText);
            }
        }

        [Fact]
        public void SendDorvafenMessagePassesOnValidationAndGatewayFaults()
        {
            using (new ServiceHosts())
            using (var client = new ScriptExchangeAdapterOutboundClient())
            {
                string scid = client.GenerateSCID();
                Send(client, scid);

                Assert.Equal("E10001", FaultCode(() => Send(client, scid)));
                Assert.Equal(ErrorCodes.E99012, FaultCode(() => Send(client, "A54321" + scid.Substring(6))));
            }
        }

        [Fact]
        public void WithTheGatewayStoppedASendIsStoredUnlessItsTypeIsExcepted()
        {
            using (new ServiceHosts(gateway: false))
            using (var client = new ScriptExchangeAdapterOutboundClient())
            {
                string scid = client.GenerateSCID();

                Assert.False(Assert.Single(client.Ping()).IsSuccessful);
                // The new-prescription send fails with E99016 and is written to the message store.
                // DORVAFEN003 fails with E99022 and is not stored: only one file is found, and it
                // carries the first send's type and SCID.
                Assert.Equal(ErrorCodes.E99016, FaultCode(() => Send(client, scid)));
                Assert.Equal(ErrorCodes.E99022, FaultCode(() => Send(client, client.GenerateSCID(), "DORVAFEN003")));

                // The ServiceHosts constructor emptied this folder, so the file counted here is
                // this test's alone.
                string stored = Assert.Single(System.IO.Directory.GetFiles(ServiceHosts.Store.MessageStorePath));
                Assert.Contains("DORVAFEN001_" + scid + "_", stored);
            }
        }

        [Fact]
        public void InboundClientReachesProcessMessage()
        {
            using (new ServiceHosts(gateway: false))
            using (var client = new ScriptExchangeAdapterInboundClient())
            {
                DorvafenAdapterMessage message = ServiceHosts.Message("A12345ABCDEFGHIJK0", "DORVAFEN002");

                DorvafenAdapterMessage answer = client.ReceiveDorvafenMessage(message);

                // The inbound call ends in TestAdapter.ProcessMessage, which wraps the payload and
                // reuses the request header, so the MessageID matches.
                Assert.Equal("<Processed>" + message.Payload + "</Processed>", answer.Payload);
                Assert.Equal(message.Header.MessageID, answer.Header.MessageID);
            }
        }
    }
}
