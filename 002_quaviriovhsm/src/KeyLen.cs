/*
 * Key lengths in bits: three RSA moduli and three EC curve sizes.
 */
namespace quavirio.vhsm
{
    public enum KeyLen: uint
    {
        RSA_2048 = 2048,
        RSA_4096 = 4096,
        RSA_8192 = 8192,
        EC_224 = 224,
        EC_384 = 384,
        EC_521 = 521
    }
}
