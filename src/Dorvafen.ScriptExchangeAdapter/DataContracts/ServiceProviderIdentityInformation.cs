namespace Dorvafen.ScriptExchangeAdapter.DataContracts
{
    using System;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts;
    using ServiceProviderInformation = Dorvafen.ScriptExchange.DataContracts.ServiceProviderInformation;
    using Dorvafen.ScriptExchangeAdapter.DorvafenGateway;

    /// <summary>
    /// One service provider identity together with a WCF channel whose client certificate comes
    /// from the Windows store or the PKI store, chosen by store type.
    /// </summary>
    public class ServiceProviderIdentityInformation
    {
        #region Fields

        /// <summary>
        /// Guards the replacement and abort of serviceFactory.
        /// </summary>
        private readonly object syncRoot = new object();
        private ChannelFactory<IInterfaceService> serviceFactory;
        private IInterfaceService serviceChannel;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        /// <value>The entity id.</value>
        public string EntityId { get; set; }

        /// <summary>
        /// Gets or sets the health identity code.
        /// </summary>
        /// <value>The health identity code.</value>
        public string HealthIdentityCode { get; set; }

        /// <summary>
        /// Gets or sets the thumbprint.
        /// </summary>
        /// <value>The thumbprint.</value>
        public string Thumbprint { get; set; }

        /// <summary>
        /// Determines whether or not the identity element represents the default service provider.
        /// </summary>
        /// <value>True if it is the default service provider.</value>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Gets or sets the last activity.
        /// </summary>
        /// <value>The last activity.</value>
        public DateTime? LastActivity { get; set; }

        /// <summary>
        /// Gets or sets the last ping result type.
        /// </summary>
        /// <value>The last ping result type.</value>
        public PingResultType? LastPingResultType { get; set; }

        /// <summary>
        /// Gets the service channel.
        /// </summary>
        /// <value>The service channel.</value>
        public IInterfaceService ServiceChannel
        {
            get
            {
                // After AbortServiceChannel clears the channel, the next read builds a new factory
                // and channel.
                if (serviceChannel == null)
                {
                    serviceChannel = CreateServiceChannel();
                }
                return serviceChannel;
            }
            // Assigning null makes the next read of the property create a fresh factory and
            // channel.
            set { serviceChannel = value; }
        }

        /// <summary>
        /// Gets or sets the default type of the store.
        /// </summary>
        /// <value>The default type of the store.</value>
        private ServiceProviderInformation.StoreType DefaultStoreType { get; set; }

        /// <summary>
        /// Gets or sets the default store location.
        /// </summary>
        /// <value>The default store location.</value>
        private StoreLocation DefaultStoreLocation { get; set; }

        /// <summary>
        /// Gets or sets the default store name.
        /// </summary>
        /// <value>The default store name.</value>
        private StoreName DefaultStoreName { get; set; }

        /// <summary>
        /// Gets or sets the PKI store path.
        /// </summary>
        /// <value>The PKI store path.</value>
        private string PKIStorePath { get; set; }

        /// <summary>
        /// Gets or sets the PKI store password.
        /// </summary>
        /// <value>The PKI store password.</value>
        private string PKIStorePassword { get; set; }

        /// <summary>
        /// Gets or sets the name of the interface service binding.
        /// </summary>
        /// <value>The name of the interface service binding.</value>
        private string InterfaceServiceBindingName { get; set; }

        #endregion

        #region Constructors & destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceProviderIdentityInformation"/> class.
        /// </summary>
        /// <param name="identityelement">The identityelement.</param>
        /// <param name="storetype">The storetype.</param>
        /// <param name="storename">Name of the store.</param>
        /// <param name="storelocation">The storelocation.</param>
        /// <param name="interfaceservicebindingname">The interfaceservicebindingname.</param>
        public ServiceProviderIdentityInformation(ServiceProviderInformation.ServiceProviderIdentityElement identityelement, ServiceProviderInformation.StoreType storetype, StoreName storename, StoreLocation storelocation, string interfaceservicebindingname)
            : this(identityelement, storetype, storename, storelocation, String.Empty, String.Empty, interfaceservicebindingname)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceProviderIdentityInformation"/> class.
        /// </summary>
        /// <param name="identityelement">The identityelement.</param>
        /// <param name="storetype">The storetype.</param>
        /// <param name="storepath">The storepath.</param>
        /// <param name="storepassword">The storepassword.</param>
        /// <param name="interfaceservicebindingname">The interfaceservicebindingname.</param>
        public ServiceProviderIdentityInformation(ServiceProviderInformation.ServiceProviderIdentityElement identityelement, ServiceProviderInformation.StoreType storetype, string storepath, string storepassword, string interfaceservicebindingname)
            : this(identityelement, storetype, StoreName.TrustedPeople, StoreLocation.LocalMachine, storepath, storepassword, interfaceservicebindingname)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceProviderIdentityInformation"/> class.
        /// </summary>
        /// <param name="identityelement">The identityelement.</param>
        /// <param name="storetype">The store type.</param>
        /// <param name="storename">Name of the store.</param>
        /// <param name="storelocation">The store location.</param>
        /// <param name="storepath">The store path.</param>
        /// <param name="storepassword">The store password.</param>
        /// <param name="interfaceservicebindingname">The interface service binding name.</param>
        public ServiceProviderIdentityInformation(ServiceProviderInformation.ServiceProviderIdentityElement identityelement, ServiceProviderInformation.StoreType storetype, StoreName storename, StoreLocation storelocation, string storepath, string storepassword, string interfaceservicebindingname)
        {
            // identityelement must not be null.
            this.EntityId = identityelement.EntityID;
            this.HealthIdentityCode = identityelement.HealthIdentityCode;
            this.Thumbprint = identityelement.Thumbprint;
            this.IsDefault = identityelement.IsDefault;
            this.DefaultStoreType = storetype;
            // The constructor taking a PKI store path passes TrustedPeople and LocalMachine. These
            // are used only when the store type is StoreProvider.
            this.DefaultStoreName = storename;
            this.DefaultStoreLocation = storelocation;
            this.PKIStorePath = storepath;
            this.PKIStorePassword = storepassword;
            // CreateServiceChannel reads these properties, so every one must be set before the
            // channel is built at the end of the constructor. Binding or certificate lookup errors
            // therefore surface during construction.
            this.InterfaceServiceBindingName = interfaceservicebindingname;
            this.LastActivity = null;
            
            // load client channel
            serviceChannel = CreateServiceChannel();
        }

        #endregion

        /// <summary>
        /// Creates the service channel.
        /// </summary>
        /// <returns>IInterfaceService</returns>
        private IInterfaceService CreateServiceChannel()
        {
            lock (syncRoot)
            {
                //create soap client
                serviceFactory = new ChannelFactory<IInterfaceService>(InterfaceServiceBindingName);

                // For any other store type, no client certificate is assigned. Both lookups return
                // null when nothing matches, and that null is assigned as is.
                if(DefaultStoreType == ServiceProviderInformation.StoreType.StoreProvider)
                    serviceFactory.Credentials.ClientCertificate.Certificate = CertificateHelper.GetCertificateFromWindowsStore(
                        Thumbprint,
                        DefaultStoreName.ToString(),
                        DefaultStoreLocation.ToString());

                // Goes through the thumbprint cache in CertificateHelper, so the path and password
                // matter only on the first lookup of a thumbprint.
                if(DefaultStoreType == ServiceProviderInformation.StoreType.PKIStore)
                    serviceFactory.Credentials.ClientCertificate.Certificate = CertificateHelper.GetPKICertificate(
                        Thumbprint,
                        PKIStorePath,
                        PKIStorePassword);

                // Each call replaces serviceFactory, so AbortServiceChannel aborts only the most
                // recently created factory.
                return serviceFactory.CreateChannel();
            }
        }

        /// <summary>
        /// Aborts the service channel.
        /// </summary>
        public void AbortServiceChannel()
        {
            // Takes the same lock as CreateServiceChannel, so an abort cannot interleave with a
            // factory being replaced.
            lock (syncRoot)
            {
                ServiceChannel = null;

                // serviceFactory is null only if the ChannelFactory constructor threw.
                if (serviceFactory != null)
                    serviceFactory.Abort();
            }
        }
    }
}
