/*
 * Service lookup API: resolve by type or generic parameter, optionally by name, with try-resolve
 * variants, registration checks and scope creation.
 */
using System;

namespace BELLAREN.Infrastructure.IoC
{
    public interface IResolver
    {
        IContainerScope CreateScope();
        bool TryResolve<TService>(out TService service);
        object TryResolve(Type TService);

        object Resolve(Type serviceType, string named = null);

        bool IsRegistered(Type serviceType, string named = null);

        TService Resolve<TService>(string named = null);

        bool IsRegistered<TService>(string named = null);
    }
}
