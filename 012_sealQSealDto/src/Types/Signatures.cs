/*
 * Integer codes accepted by SealSignatureCommand.SignatureFormat, from AUTO to XAdES enveloping.
 */
namespace seal.QSealDto.Types;
public static class Signatures
{
	public const int AUTO = 0;
	public const int PAdES = 1;
	public const int XAdES_DETACHED = 11;
	public const int XAdES_ENVELOPED = 12;
	public const int XAdES_ENVELOPING = 13;
}
