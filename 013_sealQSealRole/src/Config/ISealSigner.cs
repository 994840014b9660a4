/*
 * Contract for sealing a remote document in a given profile on behalf of a user.
 */
using quavirio.common;
using pa.common;

namespace seal.QSealRole.Config;


public interface ISealSigner
{
    RemoteDocument Signature(RemoteDocument document, SignatureProfile profile, UserDescription user);
}
