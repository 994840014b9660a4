/*
 * Hashes passwords with a SimpleHash instance, and Verify checks a plain value against a stored
 * hash.
 */
using BELLAREN.Infrastructure.Crypto;
using SimpleHashing.Net;

internal class PasswordCryptoService : IPasswordCryptoService
{
    private ISimpleHash _simpleHash = new SimpleHash();

    public string Compute(string value) => this._simpleHash.Compute(value);

    public bool Verify(string value, string hashedValue) => this._simpleHash.Verify(value, hashedValue);
}
