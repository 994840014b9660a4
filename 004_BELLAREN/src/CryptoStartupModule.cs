/*
 * Registers PasswordCryptoService as the single shared IPasswordCryptoService instance for the
 * whole container at startup.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Crypto;
using BELLAREN.Infrastructure.IoC;

internal class CryptoStartupModule : StartupModuleBase
{
    public override string Name => ":: BELLAREN IoC";

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<PasswordCryptoService>()
            .As<IPasswordCryptoService>()
            .Singleton();
    }
}
