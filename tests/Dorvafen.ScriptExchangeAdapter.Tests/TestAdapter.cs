using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.Xml;
using Dorvafen.ScriptExchange.DataContracts;

// the adapter keeps its certificates and the store-and-forward provider statically, and tests host services on fixed addresses
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Dorvafen.ScriptExchangeAdapter.Tests
{
    /// <summary>
    /// A vendor adapter as tests use it: the base class with its protected rules made callable
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class TestAdapter : ScriptExchangeAdapterBaseClass
    {
        static TestAdapter()
        {
            // the base class reports the entry assembly's version, which the test runner's domain lacks:
            // running this assembly's Main makes it the entry assembly, as a vendor's program is
            if (Assembly.GetEntryAssembly() == null)
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(TestAdapter).Assembly.Location);
        }

        /// <summary>
        /// ExecuteAssembly needs only an entry point, so Main does nothing and returns at once.
        /// </summary>
        public static void Main()
        {
        }

        public bool Validate(string scid, string messageType, out List<OperationError> errors)
        {
            // Always validates against the default identity, so an SCID of another entity, such as
            // A54321, fails with E99012.
            return ValidateSCID(scid, messageType, DefaultServiceProviderIdentity, out errors);
        }

        public XmlDocument Encrypt(XmlDocument message)
        {
            return EncryptMessage(message);
        }

        public XmlDocument Decrypt(XmlDocument message)
        {
            return DecryptMessage(message);
        }

        /// <summary>
        /// Keeps the header and wraps the payload in Processed, the exact result
        /// InboundClientReachesProcessMessage checks.
        /// </summary>
        protected override DorvafenAdapterMessage ProcessMessage(DorvafenAdapterMessage message)
        {
            return new DorvafenAdapterMessage { Header = message.Header, Payload = "<Processed>" + message.Payload + "</Processed>" };
        }

        /// <summary>
        /// An ePrescription document as prescribing software sends it
        /// </summary>
        public static string EPrescription(string scid)
        {
            // Callers use Replace on "<GUID></GUID>", "Paracetamol" and "</Items>", and tests read
            // the Drug text. If any of these changes, those Replace calls stop matching without an
            // error.
            return "<ePrescription><SCID>" + scid + "</SCID><GUID></GUID><CreatedDate>2026-01-01</CreatedDate><Items>"
                + "<Item><Content><PrescribedItem><Drug>Amoxicillin 500mg</Drug><PrescriptionDate>2026-12-01</PrescriptionDate></PrescribedItem></Content></Item>"
                + "<Item><Content><PrescribedItem><Drug>Paracetamol 500mg</Drug><PrescriptionDate>2026-12-02</PrescriptionDate></PrescribedItem></Content></Item>"
                + "</Items></ePrescription>";
        }
    }
}
