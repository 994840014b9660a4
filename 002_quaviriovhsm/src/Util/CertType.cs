namespace quavirio.vhsm.Util
{
    /// <summary> TYp certyfikatu </summary>
    public enum CertType
    {
        /// <summary>
        /// Crl is a type of stored object, not of certificate holder.
        /// </summary>
        CA, Server, User, Other, Crl
    }
}
