using System;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Provider;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using Dorvafen.ScriptExchange.Common.Utilities;
using Dorvafen.ScriptExchange.Common;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchangeAdapter.DorvafenAdapter;

namespace Dorvafen.ScriptExchangeAdapter
{
    /// <summary>
    /// Implements storage of messages as files and their forwarding to an upstream service provider
    /// </summary>
    public class StoreAndForwardFileProvider : StoreAndForwardProvider
    {
        #region IStoreAndForward implementation

        private readonly String FileFilter = "*.xml";

        /// <summary>
        /// Both settings are required. Missing or empty values throw a ConfigurationErrorsException
        /// through the exception policy.
        /// </summary>
        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            base.Initialize(name, config);

            if (String.IsNullOrEmpty(config["messageStorePath"]))
                throw ExceptionHelper.ExecuteExceptionPolicy(new ConfigurationErrorsException("messageStorePath must be set to the appropriate value"));

            if (String.IsNullOrEmpty(config["intervalInSeconds"]))
                throw ExceptionHelper.ExecuteExceptionPolicy(new ConfigurationErrorsException("intervalInSeconds must be set to the appropriate value"));

            // A relative path resolves against the process's current directory.
            BasePath = Path.GetFullPath(config["messageStorePath"]);
            // Non-numeric text throws FormatException, and text outside the int range throws
            // OverflowException. Zero and negative values are accepted.
            IntervalInSeconds = Convert.ToInt32(config["intervalInSeconds"]);
            // Directories are created now, so storing and forwarding can assume they exist.
            InitialiseDirectories();
        }

        private void InitialiseDirectories()
        {
            if (!Directory.Exists(BasePath))
            {
                Directory.CreateDirectory(BasePath);
            }

            if (!Directory.Exists(MessageStorePath))
            {
                Directory.CreateDirectory(MessageStorePath);
            }

            if (!Directory.Exists(LogStorePath))
            {
                Directory.CreateDirectory(LogStorePath);
            }

            if (!Directory.Exists(ErrorStorePath))
            {
                Directory.CreateDirectory(ErrorStorePath);
            }
        }

        /// <summary>
        /// Each call loads the whole log, appends one Activity and rewrites the file, so cost grows
        /// with the log size.
        /// </summary>
        public override void LogActivity(string prescriptionScid, string prescriptionGuid, ActivityType activityType, string filename, string errorMessage)
        {
            XmlDocument log = IOHelper.GetLogFile(LogFilePath);

            XmlElement activity = log.CreateElement("Activity");
            XmlElement scid = log.CreateElement("Scid");
            XmlElement guid = log.CreateElement("Guid");
            XmlElement activityTypeElement = log.CreateElement("ActivityType");
            var queueFilename = log.CreateElement("Filename");
            XmlElement date = log.CreateElement("Date");

            scid.InnerText = prescriptionScid;
            guid.InnerText = prescriptionGuid;
            activityTypeElement.InnerXml = activityType.ToString();
            queueFilename.InnerText = filename;
            // Local time in the current culture's format, so the stored text differs between
            // machines.
            date.InnerXml = DateTime.Now.ToString();

            activity.AppendChild(scid);
            activity.AppendChild(guid);
            activity.AppendChild(activityTypeElement);
            activity.AppendChild(queueFilename);
            activity.AppendChild(date);

            // Only SendFailed records the error. Other types ignore errorMessage.
            if (activityType == ActivityType.SendFailed)
            {
                var error = log.CreateElement("Error");
                error.InnerText = errorMessage;
                activity.AppendChild(error);
            }

            log.DocumentElement.AppendChild(activity);

            log.Save(LogFilePath);
        }

        /// <summary>
        /// Stores the specified message
        /// </summary>
        /// <param name="message">Message to store</param>
        /// <param name="messageType">Message type</param>
        /// <param name="conversationId">Conversation ID of the message</param>
        /// <param name="destinationId">Destination ID of the message</param>
        public override void StoreMessage(DorvafenAdapterMessage message, String messageType, String conversationId, String destinationId)
        {
            try
            {
                String serializedMessage;
                String filename;
                String scid;
                Guid id;

                // Load the message xml document.
                var messageXml = new XmlDocument();
                // A payload that is not well-formed XML throws XmlException here.
                messageXml.LoadXml(message.Payload);


                // Extract the SCID and GUID from the xml document and serialise them into a flat file, then store
                var node = messageXml.SelectSingleNode(".//*[local-name()='SCID']");
                // local-name() matches the first SCID element in any namespace. A payload without
                // one gives a null node and throws here.
                scid = node.InnerText;

                // GUID is optional; a missing one gives Guid.Empty. Text that is not a GUID throws
                // FormatException.
                node = messageXml.SelectSingleNode(".//*[local-name()='GUID']");
                if (node != null)
                    id = new Guid(node.InnerText);
                else
                    id = Guid.Empty;


                // Want to serialise the whole object - asynchronous requests are much more complicated and require
                // knowledge about other messages that have passed through with the same message ID
                serializedMessage = SerializationHelper.SerializeMessage(message);

                filename = IOHelper.GetFilename(MessageStorePath, messageType, scid, id, conversationId, destinationId);

                // Store the message only if it doesn't already exist.
                if (!File.Exists(filename))
                {
                    File.WriteAllText(filename, serializedMessage);
                    LogActivity(scid, id.ToString(), ActivityType.Stored, filename, null);
                }
            }
            catch (Exception e)
            {
                throw ExceptionHelper.ExecuteExceptionPolicy(e);
            }
        }


        /// <summary>
        /// True only if the ping call succeeds, returns at least two results and every result is
        /// successful. An empty list or any exception gives false.
        /// </summary>
        public override bool IsDorvafenGatewayAvailable(string senderNo)
        {
            var PingResults = new List<PingResult>();

            var adapterSuccess = true;

            try
            {
                using (var wcfServiceClient = new ScriptExchangeAdapterOutboundClient())
                {
                    PingResults.AddRange(wcfServiceClient.PingWithSenderId(senderNo));
                }
                foreach (var pingResult in PingResults)
                {
                    if (!pingResult.IsSuccessful)
                        adapterSuccess = false;
                }
                if (PingResults.Count < 2)
                    adapterSuccess = false;
            }
            catch(Exception exception)
            {
                ExceptionHelper.ExecuteExceptionPolicy(exception);

                adapterSuccess = false;
            }
            return adapterSuccess;
        }

        /// <summary>
        /// Sends a message to the configured upstream service provider
        /// </summary>
        public override void ForwardMessages()
        {
            DorvafenAdapterMessage message;
            IEnumerable<FileInfo> files;
            ArchiveMethod archiveMethod = ArchiveMethod.UnChanged; // Initialise to un-changed method
            String[] filenameParameters;
            String guid = null;
            String scid = null;
            String errorMessage = String.Empty;

            // Nothing happens unless the store exists and holds at least one .xml file.
            if (IsMessageStoreAvailable() && IsMessagesToForward())
            {
                // Retrieve all of the messages in the message store, filtered for messages only
                files = GetStoredMessages();

                // Iterate through each message and send it
                foreach (FileInfo file in files)
                {
                   
                    // Reset for each file so a previous file's outcome never reaches ArchiveFile
                    // in the finally block.
                    archiveMethod = ArchiveMethod.UnChanged;
                    scid = null;
                    guid = null;
                    errorMessage = String.Empty;

                    try
                    {
                        // Ensure that local properties have valid read and write permissions
                        DemandIOPermissions();

                        // Ensure that the file can be read and written to
                        DemandIOPermissions(file);

                        // Parse the SCID, Timestamp and ConversationID out of the filename, which is already validated at this point
                        filenameParameters = IOHelper.GetFilenameParameters(file.Name);

                        // SCID is the second filename parameter
                        scid = filenameParameters[1];

                        // Guid is the third filename parameter
                        guid = filenameParameters[2];

                        // Read the message and send it to the web service
                        message = SerializationHelper.DeserializeMessage(File.ReadAllText(file.FullName));
                        // A message that failed to deserialize is null here, and this line throws.
                        // Availability is checked per message using that message's sender.
                        if (IsDorvafenGatewayAvailable(message.Header.Sender.OrganisationID))
                        {
                            using (var wcfServiceClient = new ScriptExchangeAdapterOutboundClient())
                            {
                                wcfServiceClient.SendDorvafenMessageWithSenderId(message.Payload, message.Header.MessageType,
                                                            new Guid(message.Header.ConversationID),
                                                            message.Header.Sender.OrganisationID,
                                                            message.Header.Receiver.OrganisationID);
                            }
                            // Set only after the send returns without an exception. The finally
                            // block then deletes the file.
                            archiveMethod = ArchiveMethod.Complete;
                        }
                        else
                        {
                            // Check to see if the store and forward service is available
                            archiveMethod = ArchiveMethod.UnChanged;
                            // The finally block still runs: this file is logged as SendFailed and
                            // left in place. The remaining files wait for the next call.
                            return;
                        }

                    }
                    catch (FaultException<ServiceFault> faultEx)
                    {
                        //if  code is E00001 throw the exception as this is returned when sending to GW from template file.
                        if (faultEx.Detail.Code == ErrorCodes.E00001)
                            throw;

                        // Faults coded E00001 are rethrown above. For those, the finally block
                        // logs the file as failed and leaves it in place, and the loop stops.
                        errorMessage = String.Format("{0}|{1}|{2}", faultEx.Message, faultEx.Source, faultEx.Detail);

                        // Moves the file to the error store, so it is not retried.
                        archiveMethod = ArchiveMethod.Error;

                        ExceptionHelper.ExecuteExceptionPolicy(faultEx);

                    }
                    catch (Exception ex)
                    {
                        errorMessage = String.Format("{0}|{1}", ex.Message, ex.Source);

                        if (ex.GetType() == typeof(FaultException<ServiceFault>))
                        {
                            archiveMethod = ArchiveMethod.Error;

                            ExceptionHelper.ExecuteExceptionPolicy(ex);
                        }
                        else
                        {
                            // Any other exception leaves the file in the store to be retried on
                            // the next call.
                            archiveMethod = ArchiveMethod.UnChanged;

                            ExceptionHelper.ExecuteExceptionPolicy(ex);
                        }
                    }
                    finally
                    {
                        // Runs on success, on a caught failure, on the early return and on a
                        // rethrow.
                        ArchiveFile(scid, guid, file, archiveMethod, errorMessage);
                    }
                }
            }
        }

        private void ArchiveFile(string scid, string guid, FileInfo file, ArchiveMethod archiveMethod, string errorMessage)
        {
            // Move the message to the target folder
            switch (archiveMethod)
            {
                case ArchiveMethod.UnChanged:
                    // The file stays in the message store. Each pass that fails again adds another
                    // SendFailed entry.
                    LogActivity(scid, guid, ActivityType.SendFailed, file.FullName, errorMessage);
                    break;

                case ArchiveMethod.Error:
                    // A file of the same name in the error store is replaced. MoveTo throws if the
                    // destination exists.
                    String errorFilePath = Path.Combine(ErrorStorePath, file.Name);

                    if (File.Exists(errorFilePath))
                        File.Delete(errorFilePath);

                    file.MoveTo(errorFilePath);
                    // After MoveTo, FullName is the error store path, so the log records the new
                    // location.
                    LogActivity(scid, guid, ActivityType.SendFailed, file.FullName, errorMessage);
                    break;

                case ArchiveMethod.Complete:
                    file.Delete();
                    // FullName still gives the original path after Delete.
                    LogActivity(scid, guid, ActivityType.SendCompleted, file.FullName, null);
                    break;
            }
        }


        public override bool IsMessagesToForward()
        {
            try
            {
                if (Directory.GetFiles(MessageStorePath, FileFilter).Length > 0)
                    return true;
            }
            catch (Exception ex)
            {
                // A listing failure is reported and treated as nothing to forward.
                ExceptionHelper.ExecuteExceptionPolicy(ex);
            }
            return false;
        }

        /// <summary>
        /// Retrieves all of the stored messages in the directory
        /// </summary>
        /// <returns>List of stored messages</returns>
        private IEnumerable<FileInfo> GetStoredMessages()
        {
            String[] messages;
            List<FileInfo> returnValue = new List<FileInfo>();

            // Retrieve all of the messages we have to send to the service provider
            messages = Directory.GetFiles(MessageStorePath, FileFilter, SearchOption.TopDirectoryOnly);

            foreach (String message in messages)
                returnValue.Add(new FileInfo(message));

            // Sort by creation time, oldest to youngest
            return returnValue.OrderBy(f => f.CreationTime);
        }


        private Boolean IsMessageStoreAvailable()
        {
            if (Directory.Exists(MessageStorePath))
            {
                return true;
            }
            
            // A missing store is reported through the exception policy but returns false rather
            // than throwing.
            ExceptionHelper.ExecuteExceptionPolicy(new IOException(string.Format("Message store directory {0} not available.", MessageStorePath)));
            return false;
        }

        #endregion

        #region security demands

        /// <summary>
        /// Ensures read and write permissions of this file
        /// </summary>
        /// <param name="file">File to demand permissions for</param>
        private void DemandIOPermissions(FileInfo file)
        {
            // Only the read-only attribute is checked here. Such a file throws before sending, so
            // it stays in the store.
            if (file.IsReadOnly)
            {
                throw new IOException(ErrorCodes.E99025 + " - " + ErrorMessages.E99025);
            }
        }

        private void DemandIOPermissions()
        {
            DemandIOPermission(this.BasePath);
            DemandIOPermission(this.MessageStorePath);
            DemandIOPermission(this.ErrorStorePath);
            DemandIOPermission(this.LogStorePath);
        }

        private void DemandIOPermission(String directory)
        {
            // The name depends on the current minute and culture, using the full month name and a
            // 24-hour hour followed by the AM/PM designator. An existing file with that name is
            // overwritten and then deleted.
            String path = Path.Combine(directory, String.Format("{0}.txt", DateTime.Now.ToString("ddMMMMyyyy_HHmmtt")));

            try
            {
                StreamWriter sw = File.CreateText(path);
                sw.WriteLine("Test");
                sw.Close();

                File.Delete(path);
            }
            catch (Exception ex)
            {
                var ioEx = new IOException(ErrorCodes.E99025 + " - " + ErrorMessages.E99025, ex);

                ExceptionHelper.ExecuteExceptionPolicy(ioEx);
                // The caught exception is kept as the inner exception. The exception is thrown
                // after the policy runs.
                throw ioEx;
            }
        }
        #endregion

        private enum ArchiveMethod
        {
            Complete = 0,
            Error = 1,
            UnChanged = 2
        }
    }
}
