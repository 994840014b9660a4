using System;

namespace BELLAREN.Infrastructure.IoC
{
    /// <summary>
    /// Registration entry points: register by type, by a ready instance, or by a factory that
    /// receives an IContainerScope.
    /// </summary>
    public interface IRegistrationBuilder
    {
        IRegistrationBlockBuilder Register<T>();

        void RegisterInstanceAs<TAs>(TAs instance);

        IImplementationFactoryBuilder Register<TImplementationFactory>(
            Func<IContainerScope, TImplementationFactory> implementationFactory);
    }
}
