namespace Dorvafen.ScriptExchangeAdapter.CertificateVersioningService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:certificateVersioningService:v1", ConfigurationName="CertificateVersioningService.ICertificateVersioningService")]
    internal interface ICertificateVersioningService {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:certificateVersioningService:GetCertificateByVersion:v1:Request", ReplyAction="urn:certificateVersioningService:GetCertificateByVersion:v1:Response")]
        Dorvafen.ScriptExchange.DataContracts.CertificateInformation.CertificateInformation GetCertificateByVersion(string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:certificateVersioningService:GetCertificates:v1:Request", ReplyAction="urn:certificateVersioningService:GetCertificates:v1:Response")]
        System.Collections.Generic.List<Dorvafen.ScriptExchange.DataContracts.CertificateInformation.CertificateInformation> GetCertificates();
    }
}
