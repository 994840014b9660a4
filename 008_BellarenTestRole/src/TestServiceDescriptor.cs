/*
 * Supplies "BellarenTestRole" as the commands service name through ICommandsServiceName.
 */
using BELLAREN.Infrastructure;

namespace BellarenTestRole
{
    public class TestServiceDescriptor : ICommandsServiceName
    {
        public string Name => "BellarenTestRole";
    }
}
