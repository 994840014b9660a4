namespace BELLAREN.Infrastructure.Crypto
{
    /// <summary>
    /// Skrót hasła i jego weryfikacja.
    /// </summary>
    public interface IPasswordCryptoService
    {
        string Compute(string value);

        bool Verify(string value, string hashedValue);
    }
}
