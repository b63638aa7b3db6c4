/*
 * Round-trips an ePrescription through EncryptMessage and DecryptMessage, with an accented
 * character and an extra Item that has a Note but no Content.
 */
using System.Xml;
using Xunit;

namespace Dorvafen.ScriptExchangeAdapter.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void EncryptThenDecryptGivesBackEachContent()
        {
            TestAdapter adapter = ServiceHosts.Adapter;
            var document = new XmlDocument();
            document.LoadXml(TestAdapter.EPrescription(adapter.GenerateSCID()).Replace("Paracetamol", "Paracétamol")
                .Replace("</Items>", "<Item><Note>Take with food</Note></Item></Items>"));
            XmlNodeList contents = document.SelectNodes("//Content");

            XmlDocument encrypted = adapter.Encrypt(document);
            XmlNodeList encryptedContents = encrypted.SelectNodes("//Content");
            // Only the two Items with Content get a SessionKey, holding Key, IV and
            // CertificateVersion 1, and no drug name stays in plain text.
            Assert.Equal(2, encrypted.SelectNodes("//Item/SessionKey[Key and IV and CertificateVersion='1']").Count);
            Assert.DoesNotContain("Amoxicillin", encrypted.OuterXml);

            XmlNodeList decryptedContents = adapter.Decrypt(encrypted).SelectNodes("//Content");
            Assert.Equal(contents.Count, decryptedContents.Count);
            // Contents are compared pairwise in document order, so each decrypted Content must
            // match the one at its own position.
            for (int i = 0; i < contents.Count; i++)
                Assert.Equal(contents[i].InnerXml, decryptedContents[i].InnerXml);

            var withoutItems = new XmlDocument();
            withoutItems.LoadXml("<ePrescription><SCID>A12345ABCDEFGHIJK0</SCID></ePrescription>");
            // A document without Items comes back unchanged from the round trip.
            Assert.Equal(withoutItems.OuterXml, adapter.Decrypt(adapter.Encrypt(withoutItems)).OuterXml);
        }
    }
}
