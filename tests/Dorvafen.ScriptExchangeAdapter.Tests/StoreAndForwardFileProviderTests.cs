/*
 * Initializes a file provider directly with a temporary base path and stores one message twice. It
 * expects a single file, named from type, SCID, GUID, conversation ID and receiver, and one Stored
 * activity in the log.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using Dorvafen.ScriptExchange.DataContracts;
using Xunit;

namespace Dorvafen.ScriptExchangeAdapter.Tests
{
    public class StoreAndForwardFileProviderTests
    {
        [Fact]
        public void StoreMessageWritesTheMessageOnceAndLogsIt()
        {
            var provider = new StoreAndForwardFileProvider();
            string basePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            provider.Initialize("files", new NameValueCollection { { "messageStorePath", basePath }, { "intervalInSeconds", "5" } });
            Guid guid = Guid.NewGuid();
            // The GUID is filled in so the expected file name can be written out in full.
            string payload = TestAdapter.EPrescription("A12345ABCDEFGHIJK0").Replace("<GUID></GUID>", "<GUID>" + guid + "</GUID>");
            var message = new DorvafenAdapterMessage { Header = new DorvafenAdapterMessageHeader("DORVAFEN001", "12345", "99999", "m1", "c1"), Payload = payload };

            // Storing the same message again must add neither a second file nor a second log
            // activity.
            provider.StoreMessage(message, "DORVAFEN001", "c1", "99999");
            provider.StoreMessage(message, "DORVAFEN001", "c1", "99999");

            string[] files = Directory.GetFiles(provider.MessageStorePath);
            Assert.Equal("DORVAFEN001_A12345ABCDEFGHIJK0_" + guid + "_c1_99999.xml", Path.GetFileName(Assert.Single(files)));
            // The file holds the serialized message, which deserializes back to the same payload.
            Assert.Equal(payload, SerializationHelper.DeserializeMessage(File.ReadAllText(files[0])).Payload);
            var log = new XmlDocument();
            log.LoadXml(File.ReadAllText(Directory.GetFiles(provider.LogStorePath)[0]));
            Assert.Equal("Stored", log.SelectSingleNode("/Activities/Activity/ActivityType").InnerText);
            Assert.Equal(1, log.SelectNodes("/Activities/Activity").Count);
        }
    }
}
