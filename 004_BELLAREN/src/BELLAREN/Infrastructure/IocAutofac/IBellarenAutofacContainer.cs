/*
 * Exposes an Autofac lifetime scope from which services can be resolved.
 */
using System.Diagnostics.CodeAnalysis;
using Autofac;

namespace BELLAREN.Infrastructure.IocAutofac
{
    public interface IBellarenAutofacContainer
    {
        ILifetimeScope AutofacContainer { get; }
    }
}
