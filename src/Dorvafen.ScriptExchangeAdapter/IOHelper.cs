namespace Dorvafen.ScriptExchangeAdapter
{
    using System;
    using System.IO;
    using System.Xml;
    using Dorvafen.ScriptExchange.Common;
    using Dorvafen.ScriptExchange.Common.Utilities;
    using Dorvafen.ScriptExchange.DataContracts;

    /// <summary>
    /// Builds message-store file names and loads the activity log. Name parts are joined and split
    /// on '_'.
    /// </summary>
    internal static class IOHelper
    {
        /// <summary>
        /// Creates the log file.
        /// </summary>
        /// <param name="logFilePath">The log file path.</param>
        private static void CreateLogFile(string logFilePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration docDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement activitiesRootElement = xmlDoc.CreateElement("Activities");

            // DocumentElement is still null here, so the declaration becomes the first child.
            // Appending the root afterwards keeps the declaration ahead of it, as XML requires.
            xmlDoc.InsertBefore(docDeclaration, xmlDoc.DocumentElement);
            xmlDoc.AppendChild(activitiesRootElement);

            xmlDoc.Save(logFilePath);
        }

        /// <summary>
        /// Gets the log file.
        /// </summary>
        /// <param name="logFilePath">The log file path.</param>
        /// <returns>The log file.</returns>
        internal static XmlDocument GetLogFile(string logFilePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading the log never fetches external DTDs or entities.
            xmlDoc.XmlResolver = null;

            // A missing log is created with an empty Activities root, so callers always get a
            // DocumentElement to append to.
            if (!File.Exists(logFilePath))
                CreateLogFile(logFilePath);

            using (FileStream logFile = File.OpenRead(logFilePath))
                xmlDoc.Load(logFile);

            return xmlDoc;
        }

        /// <summary>
        /// Gets the filename.
        /// </summary>
        /// <param name="messageStorePath">The message store path.</param>
        /// <param name="messageType">Type of the message.</param>
        /// <param name="prescriptionScid">The prescription scid.</param>
        /// <param name="prescriptionGuid">The prescription guid.</param>
        /// <param name="conversationId">The conversation id.</param>
        /// <param name="destinationId">The destination id.</param>
        /// <returns>The filename.</returns>
        internal static string GetFilename(string messageStorePath, string messageType, string prescriptionScid, Guid prescriptionGuid, string conversationId, string destinationId)
        {
            // For example "T1_S9_<guid>_C3_D4.xml". GetFilenameParameters reads the SCID from
            // index 1 and the GUID from index 2. An underscore inside the type or SCID shifts
            // those indexes.
            string filename = String.Format("{0}_{1}_{2}_{3}_{4}.xml",
                messageType,
                prescriptionScid,
                prescriptionGuid.ToString(),
                conversationId,
                destinationId);

            return Path.Combine(messageStorePath, filename);
        }

        /// <summary>
        /// Gets the filename parameters.
        /// </summary>
        /// <param name="fullFilename">The full filename.</param>
        /// <returns>The filename parameters.</returns>
        internal static string[] GetFilenameParameters(string fullFilename)
        {
            string filename;
            string[] filenameParameters;
            FileInfo fileInfo;
            string scid = null;
            string guid = null;
            try
            {
                fileInfo = new FileInfo(fullFilename);
                filename = fileInfo.Name;

                filenameParameters = filename.Split(new Char[] { '_' });
                // These reads act as a check: fewer than three parts, or a third part that is not
                // a GUID, throws here.
                scid = filenameParameters[1];
                guid = new Guid(filenameParameters[2]).ToString();

                return filenameParameters;              
            }
            catch (Exception ex)
            {
                // A name that does not follow the pattern gives null, after the IO exception
                // policy runs.
                ExceptionHelper.ExecuteExceptionPolicy(ex, ExceptionPolicyName.IOExceptionPolicy);
                return null;
            }
        }
    }
}
