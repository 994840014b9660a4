namespace quavirio.vhsm
{
    /// <summary>
    /// Pkcs12Folder and Pkcs12Dbase hold keys in PKCS#12 bundles instead of a PKCS#11 library.
    /// </summary>
    public enum HsmType
    {
        /// <summary> Obsługa softhsm</summary>
        Softhsm,
        /// <summary> Obsługa sprzętowego hsm Utimaco</summary>
        Utimaco,
        /// <summary> Obsługa  biblioteki pkcs11 innej niż Utimaco lub softhsm</summary>
        Pkcs11,
        // p12 w formie katalogu
        Pkcs12Folder,
        // p12 w formie pliku jako baza
        Pkcs12Dbase
    }
}
