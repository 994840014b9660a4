using System;
using System.Linq;
using System.Reflection;
using BELLAREN.Core.Commands.Interceptors;
using BELLAREN.Infrastructure.Commands;

namespace BELLAREN.Infrastructure.IoC
{
    /// <summary>
    /// Rejestracja handlerów i interceptorów komend. Handler jest rejestrowany pod własnym typem
    /// (tak rozwiązuje go dyspozytor) i pod ICommandHandlerBase (tak znajduje go HandlerRegistrationStartup).
    /// </summary>
    public static class CommandRegistrationExtensions
    {
        public static void RegisterCommandHandler<THandler>(this IRegistrationBuilder builder) where THandler : ICommandHandlerBase
        {
            builder.Register<THandler>().As<THandler>().As<ICommandHandlerBase>();
        }

        /// <summary>
        /// Rejestruje każdy nieabstrakcyjny handler komendy z podanego assembly.
        /// </summary>
        public static void RegisterCommandHandlersFromAssembly(this IRegistrationBuilder builder, Assembly assembly)
        {
            var registerMethod = typeof(CommandRegistrationExtensions).GetMethod(nameof(RegisterCommandHandler));

            foreach (var type in assembly.GetTypes().Where(t => typeof(ICommandHandlerBase).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                registerMethod.MakeGenericMethod(type).Invoke(null, new object[] { builder });
            }
        }

        public static void RegisterCommandInterceptor<TInterceptor>(this IRegistrationBuilder builder) where TInterceptor : ICommandHandlerInterceptor
        {
            builder.Register<TInterceptor>().As<ICommandHandlerInterceptor>().Singleton();
        }
    }
}
