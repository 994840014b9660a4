namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Nazwa bieżącej usługi.
    /// </summary>
    public interface IServiceNameResolver
    {
        string ServiceName { get; }
    }
}
