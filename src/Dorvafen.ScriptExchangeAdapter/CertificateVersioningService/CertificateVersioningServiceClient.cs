namespace Dorvafen.ScriptExchangeAdapter.CertificateVersioningService
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts.CertificateInformation;


    [DebuggerStepThrough]
    [GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    internal class CertificateVersioningServiceClient : ClientBase<ICertificateVersioningService>, ICertificateVersioningService
    {
        public CertificateVersioningServiceClient()
        {
        }

        public CertificateVersioningServiceClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        public CertificateVersioningServiceClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public CertificateVersioningServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public CertificateVersioningServiceClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public CertificateInformation GetCertificateByVersion(string version)
        {
            return base.Channel.GetCertificateByVersion(version);
        }

        public List<CertificateInformation> GetCertificates()
        {
            return base.Channel.GetCertificates();
        }
    }
}
