/*
 * Reports the constant name SEAL_API through the ICommandsServiceName interface.
 */
using BELLAREN.Infrastructure;

namespace seal.QSealDto;

public class ServiceDescriptor : ICommandsServiceName
{
    public string Name => "SEAL_API";
}
