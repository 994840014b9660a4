using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;

/// <summary>
/// Represents the <see cref="MessagePackStartupModule"/> module.
/// </summary>
class MessagePackStartupModule : StartupModuleBase
{
#pragma warning disable 1591
    /// <summary>
    /// Sets the module name.
    /// </summary>
    public override string Name => "Data Serializer";

    public override void Configure(IRegistrationBuilder builder)
#pragma warning restore 1591
    {
        // A single serializer instance is shared because its options are built once in the
        // constructor and never change.
        builder.Register<MessagePackDataSerializer>().As<IDataSerializer>().Singleton();
    }
}
