using System.Reflection;
using BELLAREN.Data;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.DataEf.Core
{
    public static class EfDataContainerExtensions
    {
        /// <summary>
        /// Registers the IModelEfMapping types of the assembly; their mappings make the EF model.
        /// </summary>
        public static void RegisterEfModelMappingsFromAssembly(this IRegistrationBuilder builder, Assembly assembly) => builder.RegisterModelMappingsFromAssembly(assembly, typeof(IModelEfMapping));

        /// <summary>
        /// Registers the EF repositories of the assembly (those deriving from EfRepositoryBase) and
        /// their providers.
        /// </summary>
        public static void RegisterAssemblyEfRepositoriesAndProviders(this IRegistrationBuilder builder, Assembly assembly) => builder.RegisterAssemblyRepositoriesAndProviders(assembly, typeof(EfRepositoryBase));
    }
}
