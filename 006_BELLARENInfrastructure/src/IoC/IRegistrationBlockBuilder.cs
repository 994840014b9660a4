/*
 * Fluent registration step: As returns the builder for chaining, and the void methods end the
 * chain.
 */
namespace BELLAREN.Infrastructure.IoC
{
    public interface IRegistrationBlockBuilder
    {
        IRegistrationBlockBuilder As<TAs>(string named = null);

        void Singleton();

        void Scoped();

        void ExternallyOwned();

        void AsImplementedInterfaces();
    }
}
