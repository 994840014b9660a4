namespace wpe.access.types
{
    /// <summary>
    /// Certyfikat przesyłany do weryfikacji w kodowaniu PEM.
    /// </summary>
    public class RemoteCertificate
    {
        /// <summary>
        /// Certyfikat w kodowaniu PEM - użyj, jeżeli weryfikujesz za pomocą usługi weryfikacji certyfikatu
        /// </summary>
        /// <value></value>
        public string Pem { get; set; }
        /// <summary>
        /// Certyfikat binarnie przesyłany
        /// </summary>
        /// <value></value>
        public byte[] Der { get; set; }
    }
}
