namespace Dorvafen.ScriptExchange.Common
{
    using System.Configuration;

    public static class GlobalConstants
    {
        /// <summary>
        /// Password of the PFX data that the certificate versioning service hands out, from the setting CertificateVersioningService.PrivateKeyPassword
        /// </summary>
        public static string CertificateVersioningService_PrivateKeyPassword
        {
            // Read from configuration on every access and not cached. It is null when the setting
            // is missing.
            get { return ConfigurationManager.AppSettings["CertificateVersioningService.PrivateKeyPassword"]; }
        }
    }

    /// <summary>
    /// Services that report errors
    /// </summary>
    public enum ServiceName
    {
        Default,
        ScriptExchange
    }
}
