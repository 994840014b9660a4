using BELLAREN.Data;
using BELLAREN.Data.Repository;
using BELLAREN.Infrastructure.IoC;
using System.Reflection;

namespace BELLAREN.DataNh.Core
{
    public static class NhDataContainerExtensions
    {
        /// <summary> Registruje do kontenru modelNhMappingy z assembly, kde pracuje NHConnection mající jako DomainMappingFactoryType Fluent </summary>
        public static void RegisterNhModelMappingsFromAssembly(this IRegistrationBuilder builder, Assembly assembly) => builder.RegisterModelMappingsFromAssembly(assembly, typeof(IModelNhMapping));

        /// <summary>
        /// Repositories and providers are found by their relation to NhRepositoryBase within the
        /// assembly.
        /// </summary>
        public static void RegisterAssemblyNhRepositoriesAndProviders(this IRegistrationBuilder builder, Assembly assembly) => builder.RegisterAssemblyRepositoriesAndProviders(assembly, typeof(NhRepositoryBase));
    }
}
