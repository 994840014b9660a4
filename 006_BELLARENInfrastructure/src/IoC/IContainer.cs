/*
 * IoC container that resolves services, lists the registered types for a given type and accepts
 * later registrations.
 */
using System;

namespace BELLAREN.Infrastructure.IoC
{
    public interface IContainer: IResolver, IDisposable
    {
        System.Collections.Generic.IList<System.Type> GetRegisteredTypes(System.Type typeToSearch);

        void Configure(Action<IRegistrationBuilder> registration);
    }
}
