// Stand-in for the Dorvafen gateway and the certificate versioning service: hosts both on 127.0.0.1 until stopped.
namespace Dorvafen.Gateway.Stub
{
    using System;
    using System.ServiceModel;
    using System.Threading;

    public static class Program
    {
        public static void Main()
        {
            var gateway = new ServiceHost(new GatewayService());
            var certificates = new ServiceHost(typeof(CertificateVersioningService));
            gateway.Open();
            certificates.Open();
            Console.WriteLine("Gateway stand-in: {0}", gateway.Description.Endpoints[0].Address);
            Console.WriteLine("Certificate versioning stand-in: {0}", certificates.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
