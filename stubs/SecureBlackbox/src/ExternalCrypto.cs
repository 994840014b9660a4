// Stands in for the ExternalCrypto settings of the commercial library SecureBlackbox (not to be had), as
// 003 PadesToBeSigned, XadesToBeSigned and HashDiger set them. Only the members those callers use.
namespace nsoftware.SecureBlackbox
{
    public class ExternalCrypto
    {
        /// <summary>
        /// The external signer computes the hash itself
        /// </summary>
        public bool ExternalHashCalculation { get; set; }

        public string KeyID { get; set; }

        public string KeySecret { get; set; }
    }
}
