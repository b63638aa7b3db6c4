/*
 * Defines the WCF data contracts of a gateway message: a header and a string payload. The header
 * names the message type, the sender and receiver, the message id and the conversation id. Every
 * type here uses the namespace held in DataContractNamespace, and the Order values fix the element
 * order in the serialized XML.
 */
namespace Dorvafen.ScriptExchange.DataContracts
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A message exchanged between an adapter and the Dorvafen gateway
    /// </summary>
    [DataContract(Namespace = DataContractNamespace.Value)]
    public class DorvafenAdapterMessage
    {
        [DataMember(Order = 0)]
        public DorvafenAdapterMessageHeader Header { get; set; }

        [DataMember(Order = 1)]
        public string Payload { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Value)]
    public class DorvafenAdapterMessageHeader
    {
        /// <summary>
        /// Wraps the sender and destination ids in new service provider objects, so a header built
        /// here has non-null Sender and Receiver. Deserialization does not run this constructor, so
        /// a received header's Sender or Receiver can still be null.
        /// </summary>
        public DorvafenAdapterMessageHeader(string messageType, string senderId, string destinationId, string messageId, string conversationId)
        {
            MessageType = messageType;
            Sender = new DorvafenAdapterServiceProvider { OrganisationID = senderId };
            Receiver = new DorvafenAdapterServiceProvider { OrganisationID = destinationId };
            MessageID = messageId;
            ConversationID = conversationId;
        }

        [DataMember(Order = 0)]
        public string MessageType { get; set; }

        [DataMember(Order = 1)]
        public DorvafenAdapterServiceProvider Sender { get; set; }

        [DataMember(Order = 2)]
        public DorvafenAdapterServiceProvider Receiver { get; set; }

        [DataMember(Order = 3)]
        public string MessageID { get; set; }

        [DataMember(Order = 4)]
        public string ConversationID { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Value)]
    public class DorvafenAdapterServiceProvider
    {
        [DataMember]
        public string OrganisationID { get; set; }
    }

    [DataContract(Namespace = DataContractNamespace.Value)]
    public class DorvafenAdapterMesssageStatus
    {
    }

    /// <summary>
    /// Changing Value changes the wire namespace of every contract that uses it, so peers built
    /// with the old value would no longer match.
    /// </summary>
    internal static class DataContractNamespace
    {
        internal const string Value = "http://dorvafen.com.au/integration/datacontracts/v1";
    }
}
