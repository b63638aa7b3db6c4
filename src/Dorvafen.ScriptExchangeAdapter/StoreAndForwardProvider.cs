namespace Dorvafen.ScriptExchangeAdapter
{
    using System;
    using System.Configuration.Provider;
    using System.IO;
    using System.ServiceModel;
    using Dorvafen.ScriptExchangeAdapter.DataContracts;
    using Dorvafen.ScriptExchange.DataContracts;

    /// <summary>
    /// WCF uses one instance of the provider for every call, so IntervalInSeconds, BasePath and any
    /// state in subclasses are shared by all callers.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public abstract class StoreAndForwardProvider : ProviderBase, IStoreAndForward
    {
        #region Properties

        /// <summary>
        /// Gets or sets the interval in seconds.
        /// </summary>
        /// <value>The interval in seconds.</value>
        public int IntervalInSeconds { get; set; }

        /// <summary>
        /// Gets the base path.
        /// </summary>
        /// <value>The base path.</value>
        public string BasePath { get; protected set; }

        /// <summary>
        /// Gets the log file path.
        /// </summary>
        /// <value>The log file path.</value>
        protected string LogFilePath
        {
            // Rebuilt on every read from the local date, so logging moves to a new file at
            // midnight. The name is the year, month and day as eight digits followed by ".log".
            get { return Path.Combine(LogStorePath, String.Format("{0:yyyyMMdd}.log", DateTime.Today)); }
        }

        /// <summary>
        /// Gets the message store path.
        /// </summary>
        /// <value>The message store path.</value>
        public string MessageStorePath
        {
            // BasePath must be set before any store path is read: Path.Combine throws
            // ArgumentNullException when it is null. The trailing backslash marks the result as a
            // folder, so a file name appended to it lands inside Messages.
            get { return Path.Combine(BasePath, "Messages\\"); }
        }

        /// <summary>
        /// Gets the error store path.
        /// </summary>
        /// <value>The error store path.</value>
        public string ErrorStorePath
        {
            // Kept under the same BasePath as the message store, so moving BasePath moves errors,
            // messages and logs together.
            get { return Path.Combine(BasePath, "Errors\\"); }
        }

        /// <summary>
        /// Gets the log store path.
        /// </summary>
        /// <value>The log store path.</value>
        public string LogStorePath
        {
            get { return Path.Combine(BasePath, "Logs\\"); }
        }

        /// <summary>
        /// Gets the message store path.
        /// </summary>
        /// <returns></returns>
        public string GetMessageStorePath()
        {
            return MessageStorePath;
        }

        /// <summary>
        /// Gets the error store path.
        /// </summary>
        /// <returns></returns>
        public string GetErrorStorePath()
        {
            return ErrorStorePath;
        }

        /// <summary>
        /// Gets the log store path.
        /// </summary>
        /// <returns></returns>
        public string GetLogStorePath()
        {
            return LogStorePath;
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// Stores the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="messageType">Type of the message.</param>
        /// <param name="conversationId">The conversation id.</param>
        /// <param name="destinationId">The destination id.</param>
        public abstract void StoreMessage(DorvafenAdapterMessage message, string messageType, string conversationId, string destinationId);

        /// <summary>
        /// Logs the activity.
        /// </summary>
        /// <param name="prescriptionScid">The prescription scid.</param>
        /// <param name="prescriptionGuid">The prescription guid.</param>
        /// <param name="activityType">Type of the activity.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="errorMessage">The error message.</param>
        public abstract void LogActivity(string prescriptionScid, string prescriptionGuid, ActivityType activityType, string filename, string errorMessage);

        /// <summary>
        /// Determines whether [is messages to forward].
        /// </summary>
        /// <returns/>
        public abstract bool IsMessagesToForward();

        /// <summary>
        /// Determines whether dorvafen gateway is available.
        /// </summary>
        /// <returns/>
        public abstract bool IsDorvafenGatewayAvailable(string senderNo);

        /// <summary>
        /// Forwards the messages.
        /// </summary>
        public abstract void ForwardMessages();

        #endregion
    }   
}
