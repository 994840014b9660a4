/*
 * Key algorithm families; Token12.GetKeyType only ever returns RSA or EC.
 */
namespace quavirio.vhsm
{
    public enum KeyType
    {
        RSA,
        EC,
        UNKNOWN
    }
}
