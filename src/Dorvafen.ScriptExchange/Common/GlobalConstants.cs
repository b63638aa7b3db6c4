namespace Dorvafen.ScriptExchange.Common
{
    public static class GlobalConstants
    {
        /// <summary>
        /// Password of the PFX data that the certificate versioning service hands out
        /// </summary>
        public const string CertificateVersioningService_PrivateKeyPassword = "Dorvafen.CertificateVersioning";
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
