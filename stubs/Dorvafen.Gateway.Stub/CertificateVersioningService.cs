// Stand-in for the certificate versioning service: serves the PFX files of a folder, one file a version
// (the file's name), the highest version the default.
namespace Dorvafen.Gateway.Stub
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Security.Cryptography.X509Certificates;
    using Dorvafen.ScriptExchange.Common;
    using Dorvafen.ScriptExchange.DataContracts.CertificateInformation;

    /// <summary>
    /// The contract that the adapter's CertificateVersioningServiceClient calls
    /// </summary>
    [ServiceContract(Namespace = "urn:certificateVersioningService:v1", Name = "ICertificateVersioningService")]
    public interface ICertificateVersioningService
    {
        [OperationContract(Action = "urn:certificateVersioningService:GetCertificateByVersion:v1:Request", ReplyAction = "urn:certificateVersioningService:GetCertificateByVersion:v1:Response")]
        CertificateInformation GetCertificateByVersion(string version);

        [OperationContract(Action = "urn:certificateVersioningService:GetCertificates:v1:Request", ReplyAction = "urn:certificateVersioningService:GetCertificates:v1:Response")]
        List<CertificateInformation> GetCertificates();
    }

    public class CertificateVersioningService : ICertificateVersioningService
    {
        public CertificateInformation GetCertificateByVersion(string version)
        {
            CertificateInformation information = GetCertificates().Single(c => c.Version == version);
            information.RawData = Convert.ToBase64String(File.ReadAllBytes(PathOf(version)));
            return information;
        }

        public List<CertificateInformation> GetCertificates()
        {
            List<string> versions = Directory.GetFiles(Folder, "*.pfx").Select(Path.GetFileNameWithoutExtension)
                .OrderBy(v => int.Parse(v)).ToList();

            return versions.Select(v => new CertificateInformation
            {
                Version = v,
                Thumbprint = new X509Certificate2(PathOf(v), GlobalConstants.CertificateVersioningService_PrivateKeyPassword).Thumbprint,
                IsDefault = v == versions.Last()
            }).ToList();
        }

        private static string Folder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["CertificateFolder"]); }
        }

        private static string PathOf(string version)
        {
            return Path.Combine(Folder, version + ".pfx");
        }
    }
}
