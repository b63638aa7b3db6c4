/*
 * Converts DorvafenAdapterMessage objects to and from XML text with DataContractSerializer. Both
 * methods pass exceptions to the default exception policy without throwing its result, so a
 * failure returns null unless the policy call itself throws.
 */
#region

using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml;

using Dorvafen.ScriptExchange.Common.Utilities;
using Dorvafen.ScriptExchange.DataContracts;

#endregion


namespace Dorvafen.ScriptExchangeAdapter
{
    internal static class SerializationHelper
    {
        internal static string SerializeMessage(DorvafenAdapterMessage message)
        {
            string serializedMessage = null;
            
            try
            {
                var serializer = new DataContractSerializer(typeof(DorvafenAdapterMessage));
                var stringWriter = new StringWriter();
                var xmlWriter = new XmlTextWriter(stringWriter);
             
                serializer.WriteObject(xmlWriter, message);
              
                serializedMessage = stringWriter.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExecuteExceptionPolicy(ex, ExceptionPolicyName.Default);
            }
            
            return serializedMessage;
        }

        /// <summary>
        /// DTD processing is prohibited, so input carrying a DOCTYPE fails to parse and the method
        /// returns null.
        /// </summary>
        internal static DorvafenAdapterMessage DeserializeMessage(string xmlMessage)
        {
            DorvafenAdapterMessage message = null;

            try
            {
                using (var stringReader = new StringReader(xmlMessage))
                {
                    var xmlReader = new XmlTextReader(stringReader);
                    xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                    var serializer = new DataContractSerializer(typeof(DorvafenAdapterMessage));
                   
                    // The root element must match the data contract name and namespace of
                    // DorvafenAdapterMessage; otherwise ReadObject throws and null is returned.
                    message = (DorvafenAdapterMessage)serializer.ReadObject(xmlReader);
                    
                    xmlReader.Close();
                    stringReader.Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExecuteExceptionPolicy(ex, ExceptionPolicyName.Default);
            }
            
            return message;
        }
    }
}
