/*
 * Scans an assembly for concrete implementations of a mapping interface and registers each one in
 * the container as a singleton under that interface. Because the types are only known at run time,
 * it binds a private generic helper by reflection for each match.
 */
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using System;
using System.Linq;
using System.Reflection;

namespace BELLAREN.Data
{
    public static class RegistrationBuilderDomainMappingExtensions
    {
        static readonly ILogger _log = LogManager.Get(typeof(RegistrationBuilderDomainMappingExtensions).FullName);

        public static void RegisterModelMappingsFromAssembly(this IRegistrationBuilder builder, Assembly assembly, Type modelMappingInterface)
        {
            _log.Trace("Registering model mappings from assembly: {0}", assembly.GetName().Name);

            // The helper is found by its name string, so renaming or making it public would make
            // this lookup return null and fail at the Invoke below.
            var registerModelMappingToBuilderMethod = typeof(RegistrationBuilderDomainMappingExtensions)
                .GetMethod("RegisterModelMappingToBuilder", BindingFlags.NonPublic | BindingFlags.Static);

            // Every concrete type assignable to the interface matches; the interface itself and
            // any abstract implementations are skipped. All matches are registered as below.
            var maps = assembly.GetTypes().Where(t => modelMappingInterface.IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract);

            foreach (var type in maps)
            {
                _log.Trace("Registering model mapping to builder: {0}", type.Name);

                // MakeGenericMethod closes the helper over the discovered type and the interface.
                // This lets the generic Register/As calls run with types known only at run time.
                registerModelMappingToBuilderMethod
                    .MakeGenericMethod(type, modelMappingInterface)
                    .Invoke(null, new object[] { builder });
            }
        }

        /// <summary>
        /// Registers one mapping type under the given interface with a singleton lifetime.
        /// </summary>
        static void RegisterModelMappingToBuilder<TModelMapping, TIModelMapping>(IRegistrationBuilder builder)
        {
            builder.Register<TModelMapping>()
                .As<TIModelMapping>()
                .Singleton();
        }
    }
}
