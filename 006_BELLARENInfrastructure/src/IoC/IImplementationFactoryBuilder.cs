/*
 * Follow-up step for factory registrations that offers only a singleton lifetime.
 */
namespace BELLAREN.Infrastructure.IoC
{
    public interface IImplementationFactoryBuilder
    {
        void Singleton();
    }
}
