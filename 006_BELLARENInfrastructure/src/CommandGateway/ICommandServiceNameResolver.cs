using BELLAREN.Infrastructure.Commands;

namespace BELLAREN.Infrastructure.CommandGateway
{
    /// <summary>
    /// Podaje nazwę usługi obsługującej komendę.
    /// </summary>
    public interface ICommandServiceNameResolver
    {
        string GetServiceName(ICommandDto cmd);
    }
}
