/*
 * Exercises the hosted store-and-forward service: storing through its client, reading its folder
 * paths over the IStoreAndForward contract, and what ForwardMessages does with a stored message. A
 * message the gateway accepts is deleted and logged as SendCompleted. One the adapter refuses is
 * moved to the error folder and logged as SendFailed. One sent while the gateway is unhosted stays
 * in the store, also logged as SendFailed.
 */
using System.IO;
using System.ServiceModel;
using Dorvafen.ScriptExchange.Common;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchangeAdapter.StoreAndForward;
using Xunit;

namespace Dorvafen.ScriptExchangeAdapter.Tests
{
    public class StoreAndForwardServiceTests
    {
        private static void Store(DorvafenAdapterMessage message)
        {
            // Passes the header's message type, conversation ID and receiver organisation, which
            // end up in the stored file's name.
            using (var client = new StoreAndForwardClient())
                client.StoreMessage(message, message.Header.MessageType, message.Header.ConversationID, message.Header.Receiver.OrganisationID);
        }

        [Fact]
        public void HostedServiceStoresAMessageOnceAndAnswersItsFolders()
        {
            using (new ServiceHosts(adapter: false, gateway: false))
            {
                DorvafenAdapterMessage message = ServiceHosts.Message("A12345ABCDEFGHIJK0", "DORVAFEN001");
                Store(message);
                // Storing the same message twice is expected to leave one file and one Stored
                // entry.
                Store(message);

                string file = Path.GetFileName(Assert.Single(Directory.GetFiles(ServiceHosts.Store.MessageStorePath)));
                Assert.StartsWith("DORVAFEN001_A12345ABCDEFGHIJK0_", file);
                Assert.EndsWith("_" + message.Header.ConversationID + "_99999.xml", file);
                Assert.Single(ServiceHosts.LogEntries("Stored"));

                // "*" takes the client endpoint configured for the contract, so the paths come
                // over the service and are compared with the static provider's.
                var factory = new ChannelFactory<IStoreAndForward>("*");
                IStoreAndForward store = factory.CreateChannel();
                Assert.Equal(ServiceHosts.Store.MessageStorePath, store.GetMessageStorePath());
                Assert.Equal(ServiceHosts.Store.ErrorStorePath, store.GetErrorStorePath());
                Assert.Equal(ServiceHosts.Store.LogStorePath, store.GetLogStorePath());
                factory.Close();
            }
        }

        [Fact]
        public void ForwardingSendsAStoredMessageAndDeletesIt()
        {
            using (var hosts = new ServiceHosts())
            {
                Store(ServiceHosts.Message(ServiceHosts.Adapter.GenerateSCID(), "DORVAFEN001"));

                // Forwarding runs once, at this point, so the folder and log can be checked right
                // after.
                ServiceHosts.Store.ForwardMessages();

                Assert.Empty(Directory.GetFiles(ServiceHosts.Store.MessageStorePath));
                Assert.Single(ServiceHosts.LogEntries("SendCompleted"));
            }
        }

        [Fact]
        public void ForwardingMovesAMessageThatTheAdapterRefusesToErrors()
        {
            using (new ServiceHosts())
            {
                // Entity 54321 fails the adapter's validation with E99012, so the message is moved
                // to the error folder rather than kept for another attempt.
                Store(ServiceHosts.Message("A54321ABCDEFGHIJK0", "DORVAFEN001"));

                ServiceHosts.Store.ForwardMessages();

                Assert.Empty(Directory.GetFiles(ServiceHosts.Store.MessageStorePath));
                Assert.Single(Directory.GetFiles(ServiceHosts.Store.ErrorStorePath));
                Assert.Contains(ErrorMessages.E99012, ((System.Xml.XmlNode)Assert.Single(ServiceHosts.LogEntries("SendFailed"))).SelectSingleNode("Error").InnerText);
            }
        }

        [Fact]
        public void ForwardingKeepsMessagesWhileTheGatewayCantBeReached()
        {
            // With the gateway unhosted, the send fails but the file stays in the message store.
            using (new ServiceHosts(gateway: false))
            {
                Store(ServiceHosts.Message(ServiceHosts.Adapter.GenerateSCID(), "DORVAFEN001"));

                ServiceHosts.Store.ForwardMessages();

                Assert.Single(Directory.GetFiles(ServiceHosts.Store.MessageStorePath));
                Assert.Single(ServiceHosts.LogEntries("SendFailed"));
            }
        }
    }
}
