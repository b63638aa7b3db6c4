/*
 * Connects an application to a script exchange service. Outbound messages are assembled as XML,
 * checked for a valid SCID, encrypted, given a header and sent over the chosen service provider's
 * channel, and successful replies are decrypted. Inbound messages go to the derived class's
 * ProcessMessage. The constructor reads service provider identities, message-type lists and timer
 * settings from application configuration. Two timers run in the background: a keep-alive timer
 * that pings idle providers and, on its first ticks, reports the adapter version, and an optional
 * timer that reloads certificates. Failed sends of eligible message types are passed to a
 * store-and-forward service, and a security failure on a channel is retried once after the channel
 * is aborted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Text;
using System.Timers;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;

using Dorvafen.ScriptExchangeAdapter.DataContracts;
using Dorvafen.ScriptExchangeAdapter.StoreAndForward;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchange.DataContracts.ServiceProviderInformation;
using Dorvafen.ScriptExchange.Common;
using Dorvafen.ScriptExchange.Common.Utilities;

namespace Dorvafen.ScriptExchangeAdapter
{
    public abstract class ScriptExchangeAdapterBaseClass : IScriptExchangeAdapterOutbound, DorvafenAdapter.IScriptExchangeAdapterInbound
    {
        /// <summary>
        /// Set while a send is being retried after a MessageSecurityException. It is shared by
        /// every provider and every call, so it allows one retry in a row, and it is cleared by the
        /// next successful send or by the failed retry.
        /// </summary>
        private bool isRetry;
        /// <summary>
        /// The same one-retry guard for Ping. It is cleared after a successful ping or after a
        /// second security failure in a row.
        /// </summary>
        private bool isPingRetry;
        /// <summary>
        /// A one-shot timer (AutoReset off) that its own handler re-enables. It is created only
        /// when keep-alive is enabled in configuration.
        /// </summary>
        private Timer keepAliveTimer;
        /// <summary>
        /// True until the first keep-alive tick finishes. That tick switches the timer from the
        /// startup interval to the regular one, and audit exceptions are written to the event log
        /// only during it.
        /// </summary>
        private bool isFirstCall;

        /// <summary>
        /// auditComplete records whether every provider accepted the version audit. runAudit gates
        /// ExecuteAdapterVersionAudit, and auditFirstCall lets a failed first audit run once more.
        /// </summary>
        private bool auditComplete;
        private bool runAudit;
        private bool auditFirstCall;
        /// <summary>
        /// Fires every EncryptionHelper.Interval hours to reload certificates. It exists only when
        /// the versioning service is in use.
        /// </summary>
        private Timer certificateVersioningTimer;

        private List<ServiceProviderIdentityInformation> serviceProviderIdentityList;
        private string dorvafenGatewayBindingName;
        private List<string> messageTypeExceptions;
        private List<string> _MessageTypeForCreatedDateUpdate;
        private List<string> _MessageTypeForScidValidationException;

        /// <summary>
        /// The event log source for every entry this class writes.
        /// </summary>
        private string SERVICE_NAME = "dorvaFen Adapter Service";
        private AdapterVersion currentAdapterVersion;

        public List<ServiceProviderIdentityInformation> ServiceProviderIdentityList
        {
            get { return serviceProviderIdentityList; }
            set { serviceProviderIdentityList = value; }
        }

        /// <summary>
        /// Returns the first provider marked IsDefault, or null when the list is missing or no
        /// provider is marked. The parameterless GenerateSCID, Ping and SendDorvafenMessage use the
        /// result without checking it.
        /// </summary>
        public ServiceProviderIdentityInformation DefaultServiceProviderIdentity
        {
            get 
            {
                if (ServiceProviderIdentityList == null)
                    return null;
                else
                    return ServiceProviderIdentityList.Find(item => item.IsDefault);
            }
        }

        public string DorvafenGatewayBindingName
        {
            get { return dorvafenGatewayBindingName; }
            set { dorvafenGatewayBindingName = value; }
        }

        /// <summary>
        /// Message types that must not be stored for later delivery when a send fails;
        /// IsMessageTypeStoreandForward reads this list.
        /// </summary>
        public List<string> MessageTypeExceptionsForStoreAndForward
        {
            get { return messageTypeExceptions; }
            set { messageTypeExceptions = value; }
        }

        /// <summary>
        /// Message types whose CreatedDate is overwritten with the prescribed item's
        /// PrescriptionDate in AssembleMessage.
        /// </summary>
        protected List<string> MessageTypeForCreatedDateUpdate
        {
            get { return _MessageTypeForCreatedDateUpdate; }
            set { _MessageTypeForCreatedDateUpdate = value; }
        }

        /// <summary>
        /// Message types for which ValidateRequestMessage skips the SCID check entirely.
        /// </summary>
        protected List<string> MessageTypeForScidValidationException
        {
            get { return _MessageTypeForScidValidationException; }
            set { _MessageTypeForScidValidationException = value; }
        }

        /// <summary>
        /// The version details each provider receives during the audit, filled from the entry
        /// assembly and the base assembly.
        /// </summary>
        protected AdapterVersion CurrentAdapterVersion
        {
            get { return currentAdapterVersion; }
            set { currentAdapterVersion = value; }
        }

        /// <summary>
        /// Reads all configuration and starts the timers. Base constructors run before derived
        /// constructor bodies, so derived code starts with the adapter already set up.
        /// </summary>
        public ScriptExchangeAdapterBaseClass()
        {
            InitialiseComponents();
        }

        #region Initialise Methods

        /// <summary>
        /// Any failure while reading configuration or starting components is wrapped as E99001 and
        /// rethrown from the constructor.
        /// </summary>
        private void InitialiseComponents()
        {
            try
            {
                // This binding name is handed to every provider identity, so it must be read
                // before InitialiseServiceProviderIdentity runs.
                DorvafenGatewayBindingName = ConfigurationSettings.AppSettings["DorvafenAdapter.DorvafenGatewayBindingName"];

                MessageTypeExceptionsForStoreAndForward = new List<string>();
                 _MessageTypeForCreatedDateUpdate = new List<string>();
                _MessageTypeForScidValidationException = new List<string>();


                // All three list settings use the same format: spaces are removed, then the text
                // is split on commas. For example, "A01, B02" becomes A01 and B02, and "A01,"
                // yields A01 plus an empty entry. A missing or empty setting leaves its list
                // empty.
                string MessageTypes = ConfigurationManager.AppSettings["StoreAndForward.MessageTypeExceptions"];
                
                string[] sMessageTypeExceptionList;
                string sMessageTypesForCDUpdate;
                string[] sMessageTypesForCDUpdateList;
                string sMessageTypeForScidValException;
                string[] sMessageTypeForScidValExceptionList;
                if (!string.IsNullOrEmpty(MessageTypes))
                {
                    string tMessageTypes = MessageTypes.Replace(" ", "");
                    sMessageTypeExceptionList = tMessageTypes.Split(Convert.ToChar(","));
                    MessageTypeExceptionsForStoreAndForward.AddRange(sMessageTypeExceptionList);
                }

                sMessageTypesForCDUpdate = ConfigurationManager.AppSettings["DorvafenAdapter.MessageTypesForCreatedDateUpdate"];
                if (!string.IsNullOrEmpty(sMessageTypesForCDUpdate))
                {
                    string tMessageTypes = sMessageTypesForCDUpdate.Replace(" ", "");
                    sMessageTypesForCDUpdateList = tMessageTypes.Split(Convert.ToChar(","));
                    MessageTypeForCreatedDateUpdate.AddRange(sMessageTypesForCDUpdateList);
                }

                sMessageTypeForScidValException = ConfigurationManager.AppSettings["DorvafenAdapter.MessageTypesForSCIDValidationException"];
                if (!string.IsNullOrEmpty(sMessageTypeForScidValException))
                {
                    string tMessageTypes = sMessageTypeForScidValException.Replace(" ", "");
                    sMessageTypeForScidValExceptionList = tMessageTypes.Split(Convert.ToChar(","));
                    MessageTypeForScidValidationException.AddRange(sMessageTypeForScidValExceptionList);
                }

                isRetry = false;

                // Identities are built first because the keep-alive and audit handlers iterate
                // ServiceProviderIdentityList.
                InitialiseServiceProviderIdentity();
                InitialiseCertificateVersioning();
                InitialiseKeepAlive();
                InitialiseAdapterVersion();
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.ExecuteExceptionPolicy(ex, ErrorCodes.E99001, ErrorMessages.E99001);
            }
        }

        /// <summary>
        /// Builds one ServiceProviderIdentityInformation per configured provider. Each one receives
        /// the section's default certificate store type, name, location, path and password, plus
        /// the gateway binding name. Any earlier list is replaced.
        /// </summary>
        private void InitialiseServiceProviderIdentity()
        {
            serviceProviderIdentityList = new List<ServiceProviderIdentityInformation>();
            IEnumerator enumerator;
            ServiceProviderIdentityConfigurationSection section = ServiceProviderIdentityConfigurationSection.Settings;
            enumerator = section.ValidServiceProviders.GetEnumerator();

            StoreName defaultStoreName = section.DefaultStoreName;
            StoreLocation defaultStoreLocation = section.DefaultStoreLocation;
            StoreType defaultStoreType = section.DefaultStoreType;
            string storePath = section.StorePath;
            string storePassword = section.StorePassword;

            while(enumerator.MoveNext())
            {
                ServiceProviderIdentityElement sp = (ServiceProviderIdentityElement)enumerator.Current;
                serviceProviderIdentityList.Add(new ServiceProviderIdentityInformation(sp,
                                                    defaultStoreType, 
                                                    defaultStoreName, 
                                                    defaultStoreLocation, 
                                                    storePath, 
                                                    storePassword, 
                                                    DorvafenGatewayBindingName));                
            }
        }

        /// <summary>
        /// Reports the entry assembly's name and version as the adapter version, and the version of
        /// the assembly holding this class as BaseVersionNo. It also arms the audit flags, so the
        /// next keep-alive tick runs ExecuteAdapterVersionAudit.
        /// </summary>
        private void InitialiseAdapterVersion()
        {
            currentAdapterVersion = new AdapterVersion();
            Assembly assembly = Assembly.GetEntryAssembly();

            currentAdapterVersion.AssemblyName = assembly.GetName().Name;
            currentAdapterVersion.VersionNo = assembly.GetName().Version.ToString();
            // Always true here, since this class is abstract and is only reached through a
            // subclass.
            currentAdapterVersion.IsInherited = true;

            Assembly baseAssembly = Assembly.GetAssembly(typeof(ScriptExchangeAdapterBaseClass));
            currentAdapterVersion.BaseVersionNo = baseAssembly.GetName().Version.ToString();

            auditComplete = false;
            runAudit = true;
            auditFirstCall = true;
        }

        #endregion Initialise Methods

        #region Public Methods

        /// <summary>
        /// Builds an SCID for the default provider. With no default provider, the null access is
        /// wrapped as E99018.
        /// </summary>
        public string GenerateSCID()
        {
            try
            {
                string healthcode = DefaultServiceProviderIdentity.HealthIdentityCode;
                string entityid = DefaultServiceProviderIdentity.EntityId;
                return GenerateSCID(healthcode, entityid);
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.ExecuteExceptionPolicy(ex, ErrorCodes.E99018, ErrorMessages.E99018);
            }
        }

        /// <summary>
        /// Finds the provider by exact EntityId; an unknown sender raises E99027 with the id in the
        /// message. PingWithSenderId and SendDorvafenMessageWithSenderId use the same lookup.
        /// </summary>
        public string GenerateSCIDWithSenderId(string senderid)
        {
            ServiceProviderIdentityInformation provider = ServiceProviderIdentityList.Find(item => item.EntityId == senderid);
            if (provider == null)
            {
                string exMessage = string.Format(ErrorMessages.E99027, senderid);
                throw ExceptionHelper.ExecuteExceptionPolicy(ErrorCodes.E99027, exMessage);
            }

            return GenerateSCID(provider.HealthIdentityCode, provider.EntityId);
        }

        public List<PingResult> Ping()
        {
            // With no default provider, Ping reads EntityId from null before its try block and
            // throws to the caller.
            ServiceProviderIdentityInformation provider = DefaultServiceProviderIdentity; 
            return Ping(provider);            
        }

        public List<PingResult> PingWithSenderId(string senderId)
        {
            ServiceProviderIdentityInformation provider = ServiceProviderIdentityList.Find(item => item.EntityId == senderId);
            if (provider == null)
            {
                string exMessage = string.Format(ErrorMessages.E99027, senderId);
                throw ExceptionHelper.ExecuteExceptionPolicy(ErrorCodes.E99027, exMessage);
            }

            return Ping(provider);
        }

        /// <summary>
        /// Rebuilds the version only if it has been cleared, and doing so also resets the audit
        /// flags.
        /// </summary>
        public AdapterVersion GetAdapterVersion()
        {
            if (currentAdapterVersion == null)
                InitialiseAdapterVersion();

            return currentAdapterVersion;
        }
        

        /// <summary>
        /// Sends as the default provider.
        /// </summary>
        public DorvafenAdapterMessage SendDorvafenMessage(object message, string messageType, Guid conversationId, string destinationId)
        {
            return SendDorvafenMessage(message, messageType, conversationId, DefaultServiceProviderIdentity, destinationId);
        }

        public DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, Guid conversationid, string senderid, string destinationid)
        {
            ServiceProviderIdentityInformation provider = ServiceProviderIdentityList.Find(item => item.EntityId == senderid);
            if (provider == null)
            {
                string exMessage = string.Format(ErrorMessages.E99027, senderid);
                throw ExceptionHelper.ExecuteExceptionPolicy(ErrorCodes.E99027, exMessage);
            }

            return SendDorvafenMessage(message, messagetype, conversationid, provider, destinationid);
        }

        #endregion Public Methods

        #region Keepalive Methods

        /// <summary>
        /// Only the first tick uses the startup interval; with the defaults that is 5 seconds, then
        /// 180 seconds between later ticks.
        /// </summary>
        private void InitialiseKeepAlive()
        {
            isFirstCall = true;
            if (IsKeepAliveEnabled)
            {
                keepAliveTimer = new Timer();
                keepAliveTimer.Interval = StartupKeepAliveInterval * 1000;
                keepAliveTimer.AutoReset = false;
                keepAliveTimer.Elapsed += new ElapsedEventHandler(keepAliveTimer_Tick);
                keepAliveTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Disables the timer while working so ticks cannot overlap. It pings each provider that
        /// has been idle for at least KeepAliveLastActivityInterval seconds, then runs the version
        /// audit, and the finally block re-enables the timer even when a ping throws.
        /// </summary>
        private void keepAliveTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                keepAliveTimer.Enabled = false;
                foreach (ServiceProviderIdentityInformation sp in ServiceProviderIdentityList)
                {
                    // With the default 120 seconds, a provider last active 60 seconds ago is
                    // skipped, while one last active 150 seconds ago, or never active, is pinged.
                    if (sp.LastActivity != null && DateTime.Now.Subtract(sp.LastActivity.Value).TotalSeconds < KeepAliveLastActivityInterval)
                        continue;

                    Ping(sp);
                }

                ExecuteAdapterVersionAudit();

                // The startup interval is replaced once; later ticks keep KeepAliveInterval.
                if (isFirstCall)
                {
                    keepAliveTimer.Interval = KeepAliveInterval * 1000;
                }
            }
            finally
            {
                keepAliveTimer.Enabled = true;
                isFirstCall = false;
            }
        }


        /// <summary>
        /// A missing or unparsable value counts as disabled.
        /// </summary>
        private bool IsKeepAliveEnabled
        {
            get
            {
                bool isEnabled = false;

                bool.TryParse(ConfigurationManager.AppSettings["KeepAlive.Enabled"], out isEnabled);

                return isEnabled;
            }
        }

        /// <summary>
        /// TryParse leaves 0 for a missing or bad value, and 0 falls back to the default, so no
        /// setting gives 180 seconds.
        /// </summary>
        private int KeepAliveInterval
        {
            get
            {
                int interval;

                int.TryParse(ConfigurationManager.AppSettings["KeepAlive.IntervalInSeconds"], out interval);

                if (interval == 0)
                    interval = 180;

                return interval;
            }
        }

        /// <summary>
        /// Uses the same parsing rule, with a default of 5 seconds before the first tick.
        /// </summary>
        private int StartupKeepAliveInterval
        {
            get
            {
                int interval;

                int.TryParse(ConfigurationManager.AppSettings["KeepAlive.StartupIntervalInSeconds"], out interval);

                if (interval == 0)
                    interval = 5;

                return interval;
            }
        }

        /// <summary>
        /// Uses the same parsing rule, with a default of 120 seconds; traffic within that window
        /// exempts a provider from the ping.
        /// </summary>
        private int KeepAliveLastActivityInterval
        {
            get
            {
                int interval;

                int.TryParse(ConfigurationManager.AppSettings["KeepAlive.LastActivityIntervalInSeconds"], out interval);

                if (interval == 0)
                    interval = 120;

                return interval;
            }
        }

        #endregion Keepalive Methods

        #region AdapterVersionAudit Methods

        /// <summary>
        /// Sends currentAdapterVersion to every provider's AdapterVersionAudit. A provider
        /// reporting any status other than Succeeded produces a warning, and auditComplete is set
        /// only when no provider failed and nothing threw.
        /// </summary>
        private void ExecuteAdapterVersionAudit()
        {
            bool isFailed = false;
            if (runAudit)
            {
                try
                {   
                    foreach (ServiceProviderIdentityInformation sp in ServiceProviderIdentityList)
                    {
                        OperationResult result = sp.ServiceChannel.AdapterVersionAudit(sp.EntityId, currentAdapterVersion);                                                
                        if (result.Status != OperationResultType.Succeeded)
                        {
                            string exMessage = string.Format("{0}. The audit failed for User Entity {1}. The error description is:\r\n{2} - {3}", 
                                                        ErrorMessages.E99032, sp.EntityId, result.ErrorList[0].Code, result.ErrorList[0].Description);
                            EventLog.WriteEntry(SERVICE_NAME, exMessage, EventLogEntryType.Warning);
                            isFailed = true;
                        }
                    }

                    if (!isFailed)
                    {
                        auditComplete = true;
                        EventLog.WriteEntry(SERVICE_NAME, ErrorMessages.E99031, EventLogEntryType.Information);
                    }
                }
                catch (Exception ex)
                {
                    auditComplete = false;
                    // Exceptions are logged only on the first keep-alive tick, because isFirstCall
                    // is cleared after that tick.
                    if (isFirstCall) 
                    {
                        string exMessage = string.Format("{0}. The error description is:\r\n{1}",
                                                        ErrorMessages.E99032, ex.Message);
                        EventLog.WriteEntry(SERVICE_NAME, exMessage, EventLogEntryType.Warning);
                    }
                }
                finally
                {
                    // Limits the audit to two attempts. A failed first run leaves runAudit true
                    // for the next tick. After that tick auditFirstCall is false, so runAudit
                    // becomes false whatever the outcome, and a successful first run stops the
                    // audit at once.
                    runAudit = !auditComplete && auditFirstCall;
                    auditFirstCall = false;
                }
            }
        }

        #endregion AdapterVersionAudit Methods

        #region Certificate Versioning Methods

        /// <summary>
        /// Loads certificates once now. When the versioning service is on, it reloads them every
        /// Interval hours; for example, 24 gives 86,400,000 milliseconds.
        /// </summary>
        private void InitialiseCertificateVersioning()
        {
            EncryptionHelper.LoadCertificates();

            if (EncryptionHelper.UseVersioningService)
            {
                certificateVersioningTimer = new Timer();
                certificateVersioningTimer.Interval = EncryptionHelper.Interval * 3600000;
                certificateVersioningTimer.AutoReset = false;
                certificateVersioningTimer.Elapsed += new ElapsedEventHandler(certificateVersioningTimer_Tick);
                certificateVersioningTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Follows the same stop, work, re-enable pattern as the keep-alive handler, so one reload
        /// cannot overlap the next.
        /// </summary>
        private void certificateVersioningTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                certificateVersioningTimer.Enabled = false;
                EncryptionHelper.LoadCertificates();
            }
            finally
            {
                certificateVersioningTimer.Enabled = true;
            }
        }

        #endregion Certificate Versioning Methods

        #region Protected Methods
        /// <summary>
        /// The SCID is the health identity code, the entity id, a random sequence, and then one
        /// checksum character computed over everything before it. ValidateSCID assumes this layout,
        /// expecting a one-character health code followed by a five-character entity id for
        /// DORVAFEN001.
        /// </summary>
        protected string GenerateSCID(string healthidentitycode, string entityid)
        {            
            StringBuilder scid = new StringBuilder();
            string scidvalue = null;
            scid.Append(healthidentitycode);
            scid.Append(entityid);
            scid.Append(GenerateRandomSequence());
            
            char[] chararraycollection = scid.ToString().ToCharArray();            
            scid.Append(GetCheckSum(chararraycollection));
            scidvalue = scid.ToString();            
            scid = null;
            return scidvalue;        
        }

        /// <summary>
        /// Assembles, validates the SCID, encrypts, adds a header, sends on the provider's channel,
        /// then decrypts the reply or turns a failed result into a fault. Assembly failures become
        /// E99002; later failures go through the handlers below.
        /// </summary>
        protected DorvafenAdapterMessage SendDorvafenMessage(object message, string messageType, Guid conversationId, ServiceProviderIdentityInformation provider, string destinationId)
        {
            DorvafenAdapterMessage response;
            XmlDocument assembledmessage;
            List<OperationError> validationErrors;

            try
            {
                validationErrors = new List<OperationError>();                
                
                assembledmessage = AssembleMessage(message, messageType);                
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.ExecuteExceptionPolicy(ex, ErrorCodes.E99002, ErrorMessages.E99002);
            }
                          
            // Exceptions thrown anywhere in this block reach the catch clauses below. That
            // includes the validation error raised in the else branch and the FaultException from
            // AssembleResponseMessage.
            try
            {
                if (ValidateRequestMessage(assembledmessage, messageType, provider, out validationErrors))
                {
                    XmlDocument encryptedmessage = EncryptMessage(assembledmessage);
                    DorvafenAdapterMessage request = CreateAdapterMessage(encryptedmessage.OuterXml,
                                                                        messageType,
                                                                        conversationId,
                                                                        provider.EntityId,
                                                                        destinationId);

                    try
                    {
                        response = provider.ServiceChannel.ReceiveDorvafenMessage(request);
                        
                        // This timestamp lets the keep-alive timer skip the provider for a while.
                        provider.LastActivity = DateTime.Now;
                        isRetry = false;
                    }
                    catch (Exception ex)
                    {
                        // After the abort, the exception continues to the MessageSecurityException
                        // handler or the general handler below.
                        provider.AbortServiceChannel();
                        throw ex;
                    }

                    // Throws FaultException<ServiceFault> when the reply's status is not
                    // Succeeded; otherwise it replaces response.Payload with the decrypted
                    // document.
                    AssembleResponseMessage(request, ref response);

                    //for a successful request, return the response
                    return response;
                }
                else
                {
                    // The first validation error decides the code and message; an empty list falls
                    // back to E99003.
                    if (validationErrors != null && validationErrors.Count > 0)
                        throw ExceptionHelper.ExecuteExceptionPolicy(validationErrors[0].Code, validationErrors[0].Description);
                    else
                        throw ExceptionHelper.ExecuteExceptionPolicy(ErrorCodes.E99003, ErrorMessages.E99003);
                }
            }
            catch (MessageSecurityException ex)
            {
                // Retries once. The channel is aborted and the whole send is repeated through
                // SendDorvafenMessageWithSenderId, which looks the provider up again by EntityId.
                // A second security failure in a row clears isRetry and rethrows.
                EventLog.WriteEntry(SERVICE_NAME, string.Format("Received a Message Security Exception {0}" , ex.Message), EventLogEntryType.Warning);
                if (!isRetry)
                {
                    isRetry = true;
                    provider.AbortServiceChannel();                    
                    EventLog.WriteEntry(SERVICE_NAME, String.Format("Retrying the operation once again for Entity ID {0}",provider.EntityId), EventLogEntryType.Information);                    
                    return SendDorvafenMessageWithSenderId(message, messageType, conversationId, provider.EntityId, destinationId);
                }
                else
                {
                    isRetry = false;
                    throw ex;
                }
            }
            catch(Exception ex) 
            {
                provider.AbortServiceChannel();

                // A fault returned by the service for an invalid request is passed on to the client
                // and the message is not stored; only connectivity errors lead to store and forward.
                string error = ErrorCodes.E99016 ;
                // A service fault with code E00001 falls through to store and forward and keeps
                // E00001 as the error. Any other fault code is rethrown as E99006 without storing,
                // and non-fault exceptions use E99016.
                if (ex.GetType() == typeof(FaultException<ServiceFault>) &&
                        ((FaultException<ServiceFault>)ex).Detail.Code != ErrorCodes.E00001)
                {
                    throw ExceptionHelper.ExecuteExceptionPolicy(ex, ErrorCodes.E99006, ErrorMessages.E99006);
                }

                if (ex.GetType() == typeof(FaultException<ServiceFault>) &&
                        ((FaultException<ServiceFault>)ex).Detail.Code == ErrorCodes.E00001)
                    error = ErrorCodes.E00001;

                // The assembled, unencrypted document is stored with a new header, and the caller
                // still receives an exception afterwards. If storing itself throws, that exception
                // propagates instead.
                if (IsMessageTypeStoreandForward(messageType))
                {
                    string tpId = string.Empty;
                    if (provider != null) tpId = provider.EntityId; else tpId = this.DefaultServiceProviderIdentity.EntityId;
                    DorvafenAdapterMessage store = CreateAdapterMessage(assembledmessage.OuterXml, messageType, conversationId, tpId, destinationId);
                    StoreDorvafenAdapterMessage(store, messageType, conversationId, destinationId);
                    throw ExceptionHelper.ExecuteExceptionPolicy(error, ErrorMessages.E99016);
                }
                else
                {
                    // Message types listed as exceptions are not stored and surface as E99022.
                    throw ExceptionHelper.ExecuteExceptionPolicy(ex, ErrorCodes.E99022, ErrorMessages.E99022);
                }
            }
        }

        /// <summary>
        /// The first entry in the list stands for this adapter's link to the provider and starts as
        /// successful; the service's own ping results follow it. Any failure other than a security
        /// exception marks that entry failed and is not thrown.
        /// </summary>
        protected List<PingResult> Ping(ServiceProviderIdentityInformation provider)
        {
            List<PingResult> result = new List<PingResult>();
            result.Add(new PingResult(string.Format("{0} - {1}", ServiceName.ScriptExchange, provider.EntityId), true));
            try
            {
                
                result.AddRange(provider.ServiceChannel.Ping());
                provider.LastActivity = DateTime.Now;

                // Logs only on a change of state: the first success, or the first success after a
                // failure. Failures likewise produce a warning only once until the next success.
                if (provider.LastPingResultType == null || provider.LastPingResultType == PingResultType.SuccessToFailure)
                {
                    string message = string.Format("{0} The Ping occurred with the User Entity {1}",
                        ErrorMessages.E99029, provider.EntityId);
                    EventLog.WriteEntry(SERVICE_NAME, message, EventLogEntryType.Information);
                }
                provider.LastPingResultType = PingResultType.Success;
                isPingRetry = false;
            }
            catch (MessageSecurityException ex)
            {
                // Retries once after aborting the channel, as SendDorvafenMessage does. A second
                // security failure in a row is rethrown to the caller, which for keep-alive is the
                // timer handler.
                if (!isPingRetry)
                {
                    isPingRetry = true;
                    provider.AbortServiceChannel();
                    return Ping(provider);
                }
                else
                {
                    isPingRetry = false;
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                result[0].IsSuccessful = false;
                provider.AbortServiceChannel();                
                string message = string.Format("{0} The error occurred with the User Entity {1}. Details of the error are as follows: {2} {3}",
                    ErrorMessages.E99030, provider.EntityId, ex.Message, ex.Source);
                if (provider.LastPingResultType == null || provider.LastPingResultType == PingResultType.Success)
                {
                    EventLog.WriteEntry(SERVICE_NAME, message, EventLogEntryType.Warning);
                }

                provider.LastPingResultType = PingResultType.SuccessToFailure;
            }
            return result;
        }

        #endregion Protected Methods

        #region Protected Virtual Methods

        /// <summary>
        /// Accepts the payload as an XML string or as an XmlDocument, which is modified in place;
        /// any other type leaves an empty document. It fills an empty GUID element with a new Guid
        /// and, for configured types, copies PrescriptionDate into CreatedDate. Errors are wrapped
        /// as E99002.
        /// </summary>
        protected virtual XmlDocument AssembleMessage(object message, string messagetype)
        {
            try
            {
                XmlDocument soapMessage = new XmlDocument();

                if (message.GetType() == typeof(string))
                {
                    soapMessage.LoadXml((string)message);
                }
                else if (message.GetType() == typeof(XmlDocument))
                {
                    soapMessage = (XmlDocument)message;

                }                                                

                XmlNode guidnode = soapMessage.SelectSingleNode(".//*[local-name()='GUID']");

                // Only an element that exists and is empty gets a value. An existing GUID is kept,
                // so resending the same document keeps its id.
                if (guidnode != null && string.IsNullOrEmpty(guidnode.InnerText))
                {
                    guidnode.InnerText = Guid.NewGuid().ToString();
                }
                
                // Update Created Date with PrescribedDate
                if (MessageTypeForCreatedDateUpdate.Contains(messagetype))
                {
                    XmlNode PrescriptionDateNode = soapMessage.SelectSingleNode(".//*[local-name()='Item']/*[local-name()='Content']/*[local-name()='PrescribedItem']/*[local-name()='PrescriptionDate']");
                    XmlNode createdDateNode = soapMessage.SelectSingleNode(".//*[local-name()='CreatedDate']");

                    // If either element is missing, this line throws and the send fails with
                    // E99002.
                    createdDateNode.InnerText = PrescriptionDateNode.InnerText;
                }

                return soapMessage;
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.ExecuteExceptionPolicy(ex, ErrorCodes.E99002, ErrorMessages.E99002);
            }
           
        }

        /// <summary>
        /// An overridable hook; the default implementations call EncryptionHelper.
        /// </summary>
        protected virtual XmlDocument EncryptMessage(XmlDocument message)
        {
            return EncryptionHelper.EncryptMessage(message);
        }

        protected virtual XmlDocument DecryptMessage(XmlDocument message)
        {
            return EncryptionHelper.DecryptMessage(message);
        }

        /// <summary>
        /// Returns true without checking for message types in
        /// MessageTypeForScidValidationException. Otherwise it validates the first SCID element
        /// anywhere in the document, and a missing SCID element gives E99015.
        /// </summary>
        protected virtual bool ValidateRequestMessage(XmlDocument message, string messageType, ServiceProviderIdentityInformation serviceprovider, out List<OperationError> validationErrors)
        {
            validationErrors = new List<OperationError>();
            bool validateResult = true;
            try
            {
                if (!MessageTypeForScidValidationException.Contains(messageType))
                {
                    XmlNode sNode = message.SelectSingleNode(".//*[local-name()='SCID']");

                    if (sNode != null)
                        validateResult = ValidateSCID(sNode.InnerText, messageType, serviceprovider, out validationErrors);                    
                    else
                    {
                        validationErrors.Add(new OperationError(ErrorCodes.E99015, ErrorMessages.E99015));
                        validateResult = false;
                    }
                }
                return validateResult;
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.ExecuteExceptionPolicy(ex, ErrorCodes.E99003, ErrorMessages.E99003);
            }            
        }

        /// <summary>
        /// Each call gives the header a new message id from Guid.NewGuid, while the caller supplies
        /// the conversation id. A retry or a stored copy therefore carries a different message id
        /// in the same conversation.
        /// </summary>
        protected virtual DorvafenAdapterMessage CreateAdapterMessage(string payload, string messagetype, Guid conversationid, string senderid, string destinationid)
        {
            try
            {
                DorvafenAdapterMessage request = new DorvafenAdapterMessage();

                request.Header = new DorvafenAdapterMessageHeader(messagetype,
                                                                senderid,
                                                                destinationid,
                                                                Guid.NewGuid().ToString(),
                                                                conversationid.ToString());
                request.Payload = payload;
                return request;
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.ExecuteExceptionPolicy(ex, ErrorCodes.E99005, ErrorMessages.E99005);
            }
        }

        /// <summary>
        /// Expects the root element to have an OperationResult child whose first child holds the
        /// status text, which is compared with the name of OperationResultType.Succeeded.
        /// </summary>
        protected virtual void AssembleResponseMessage(DorvafenAdapterMessage request, ref DorvafenAdapterMessage result)
        {
            XmlDocument payloadDocument = new XmlDocument();
            payloadDocument.LoadXml(result.Payload);

            XmlNode operationResultNode = payloadDocument.SelectSingleNode("./*/*[local-name()='OperationResult']");
            string operationResultType = operationResultNode.ChildNodes[0].InnerText;
            if (operationResultType == (OperationResultType.Succeeded).ToString())
            {
                payloadDocument = DecryptMessage(payloadDocument);
                result.Payload = payloadDocument.OuterXml;
            }
            else
            {
                // With errors A and B, the detail reads "codeA: descAcodeB: descB" with no
                // separator, while the fault's code and description come from A alone. When there
                // are no errors, or the first lacks two children, the indexing throws, the empty
                // catch swallows it, and E99017 remains.
                XmlNodeList errorNodes = operationResultNode.SelectNodes(".//*[local-name()='OperationError']");

                string errorCode = ErrorCodes.E99017;
                string errorDescription = ErrorMessages.E99017;

                StringBuilder sb = new StringBuilder();
                if (errorNodes != null)
                {
                    foreach (XmlNode error in errorNodes)
                        sb.Append(string.Format("{0}: {1}", error.ChildNodes[0].InnerText, error.ChildNodes[1].InnerText));
                    try
                    {
                        errorCode = errorNodes[0].ChildNodes[0].InnerText;
                        errorDescription = errorNodes[0].ChildNodes[1].InnerText;
                    }
                    catch (Exception)
                    {
                    }
                }

                ServiceFault fault = new ServiceFault(errorCode, errorDescription, sb.ToString(), ServiceName.ScriptExchange.ToString());
                sb = null;

                // SendDorvafenMessage catches this fault, and its code decides between E99006 and
                // store and forward.
                throw new FaultException<ServiceFault>(fault, new FaultReason(fault.Detail));
            }
        }

        /// <summary>
        /// Opens a StoreAndForwardClient for each message, and the using block disposes it even
        /// when StoreMessage throws.
        /// </summary>
        protected void StoreDorvafenAdapterMessage(DorvafenAdapterMessage message, string messageType, Guid conversationId, string destinationId)
        {
            using (StoreAndForwardClient proxy = new StoreAndForwardClient())
            {
                proxy.StoreMessage(message, messageType, conversationId.ToString(), destinationId);
            }
        }

        /// <summary>
        /// Every type is stored unless it appears in MessageTypeExceptionsForStoreAndForward;
        /// matching is exact and case-sensitive.
        /// </summary>
        protected virtual bool IsMessageTypeStoreandForward(string messagetype)
        {
            bool response = true;
            if (messageTypeExceptions.IndexOf(messagetype) >= 0)
                response = false;            

            return response;
        }

        #endregion Protected Virtual Methods

        #region Protected Abstract Methods

        /// <summary>
        /// Derived classes handle inbound messages here; ReceiveDorvafenMessage is the inbound
        /// interface entry that forwards to it.
        /// </summary>
        protected abstract DorvafenAdapterMessage ProcessMessage(DorvafenAdapterMessage message);

        public DorvafenAdapterMessage ReceiveDorvafenMessage(DorvafenAdapterMessage message)
        {
            return ProcessMessage(message);
        }

        /// <summary>
        /// Replaces the ePrescription OperationResult with a new one holding the enum name as
        /// Status and an empty ErrorList, in the root element's namespace, placed right after
        /// Items. RemoveChild expects the old node to be a direct child of the root. With no Items
        /// element, InsertAfter receives null and puts the node first.
        /// </summary>
        protected void SetOperationResult(ref XmlDocument ePrescription, OperationResultType resultType)
        {
            XmlNode operationResultNode = ePrescription.SelectSingleNode(".//*[local-name()='ePrescription']/*[local-name()='OperationResult']");
            XmlNode itemNode = ePrescription.SelectSingleNode(".//*[local-name()='ePrescription']/*[local-name()='Items']");

            // remove pre-existing OperationResult node
            if (operationResultNode != null) ePrescription.DocumentElement.RemoveChild(operationResultNode);

            // create OperationResult with the given status
            operationResultNode = ePrescription.CreateElement("OperationResult", ePrescription.DocumentElement.NamespaceURI);
            XmlElement statusnode = ePrescription.CreateElement("Status", ePrescription.DocumentElement.NamespaceURI);
            XmlElement errorlist = ePrescription.CreateElement("ErrorList", ePrescription.DocumentElement.NamespaceURI);
            statusnode.InnerText = resultType.ToString();

            operationResultNode.AppendChild(statusnode);
            operationResultNode.AppendChild(errorlist);

            // insert just after Items node
            ePrescription.DocumentElement.InsertAfter(operationResultNode, itemNode);

        }
        #endregion Protected Abstract Methods

        #region Private methods


        /// <summary>
        /// Seeds System.Random from four bytes of a cryptographic generator. It then appends
        /// UniqueNumber_Size characters, each picked from UniqueNumber_CharacterList by
        /// Random.Next.
        /// </summary>
        private static string GenerateRandomSequence()
        {
            StringBuilder scid = new StringBuilder();
            int scidLength = Convert.ToInt32(Constants.UniqueNumber_Size);
            char[] charList = Constants.UniqueNumber_CharacterList.ToCharArray();

            //Create a byte array
            byte[] randomnumberbuffer = new byte[4];

            RNGCryptoServiceProvider rngProvider = new RNGCryptoServiceProvider();
            rngProvider.GetBytes(randomnumberbuffer);
            int seed = BitConverter.ToInt32(randomnumberbuffer, 0);
            Random random = new Random(seed);
            for (int index = 0; index < scidLength; index++)
            {
                int character = random.Next(charList.Length);
                scid.Append(charList[character]);
            }

            randomnumberbuffer = null;
            rngProvider.Dispose();
            rngProvider = null;

            return scid.ToString();
        }

        /// <summary>
        /// Health code and entity id prefixes are checked only for DORVAFEN001 SCIDs of at least
        /// six characters. A mismatch is logged and adds E99011, or E99012 when the health code
        /// matched. Every SCID must then have length SCID_Size (E99013), and if it does, its last
        /// character must equal GetCheckSum of the rest (E99014). Errors accumulate, so more than
        /// one may be returned.
        /// </summary>
        protected bool ValidateSCID(string scid, string messageType, ServiceProviderIdentityInformation serviceprovider, out List<OperationError> validationErrors)
        {
            
            bool validateResult = true;

            validationErrors = new List<OperationError>();

            // For New Prescriptions validate SCID with ServiceProvider Info.
            if (messageType == "DORVAFEN001" && scid.Length >= 6)
            {
                if (scid.Substring(0, 1) != serviceprovider.HealthIdentityCode)
                {
                    string message = string.Format("SCID {0} doesnt match ServiceProvider HealthCode {1} ", scid, serviceprovider.HealthIdentityCode);
                    EventLog.WriteEntry(SERVICE_NAME, message, EventLogEntryType.Error);
                    validationErrors.Add(new OperationError(ErrorCodes.E99011, ErrorMessages.E99011));
                    validateResult = false;
                }
                else if (scid.Substring(1, 5) != serviceprovider.EntityId)
                {
                    string message = string.Format("SCID {0} doesnt match ServiceProvider EntityId {1} ", scid, serviceprovider.EntityId);
                    EventLog.WriteEntry(SERVICE_NAME, message, EventLogEntryType.Error);

                    validationErrors.Add(new OperationError(ErrorCodes.E99012, ErrorMessages.E99012));
                    validateResult = false;
                }                
            }

            // Validate SCID length
            if (scid.Length != Convert.ToInt32(Constants.SCID_Size))
            {
                validationErrors.Add(new OperationError(ErrorCodes.E99013, ErrorMessages.E99013));
                validateResult = false;
            }
            else
            {
                string actualScid = scid.Substring(0, scid.Length - 1);

                // Validate SCID Checksum
                if (scid.Substring(scid.Length - 1, 1) != GetCheckSum(actualScid.ToCharArray()))
                {
                    validationErrors.Add(new OperationError(ErrorCodes.E99014, ErrorMessages.E99014));
                    validateResult = false;
                }
            }

            return validateResult;
        }

        /// <summary>
        /// Weights each character by its 1-based position: a digit counts as its value, any other
        /// character as its char code. For example, "A7" gives 65×1 + 7×2 = 79, then 79 modulo
        /// Checksum_PrimeNumber. A remainder of 10 or more is replaced by CheckSum_Value_10;
        /// smaller remainders become their digit.
        /// </summary>
        private static string GetCheckSum(char[] items)
        {
            string result;
            int intResult = 0;
            for (int i = 0; i < items.Length; i++)
            {
                int k;
                if (!int.TryParse(items[i].ToString(), out k))
                    k = Convert.ToInt32(items[i]);

                intResult += k * (i + 1);
            }

            intResult = intResult % int.Parse(Constants.Checksum_PrimeNumber);
            if (intResult > 9)
                result = Constants.CheckSum_Value_10;
            else
                result = intResult.ToString();
            return result;
        }

        #endregion Private methods
    }
}
