using System;

namespace BELLAREN.Infrastructure.IoC
{
    /// <summary>
    /// A child scope of the container; disposing it releases the scoped services.
    /// </summary>
    public interface IContainerScope : IResolver, IDisposable
    {
    }
}
