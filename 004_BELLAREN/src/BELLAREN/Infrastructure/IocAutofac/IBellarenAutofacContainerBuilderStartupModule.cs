/*
 * Lets a startup module add its registrations to an Autofac container builder.
 */
using Autofac;

namespace BELLAREN.Infrastructure.IocAutofac
{
    public interface IBellarenAutofacContainerBuilderStartupModule
    {
        void ConfigureAutofac(ContainerBuilder builder);
    }
}
