/*
 * At startup, takes every command handler and event handler type registered in the container and
 * registers each in the matching handler map under the message type it handles. That message type
 * is the type argument of the first generic EventHandler, QueryHandler or CommandHandler found
 * among the handler's base classes. Handlers with no such base are logged and skipped.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal class HandlerRegistrationStartup : StartupModuleBase
{
    private static ILogger logger = LogManager.Get(nameof (HandlerRegistrationStartup));
    /// <summary>
    /// These are open generic definitions, matched by Name and Namespace: a closed base such as
    /// CommandHandler&lt;Foo&gt; is not equal to the open type, but it shares the Name
    /// "CommandHandler`1" and the namespace.
    /// </summary>
    private static readonly Type[] handlerTypes = new Type[3]
    {
      typeof (BELLAREN.Infrastructure.Events.EventHandler<>),
      typeof (QueryHandler<>),
      typeof (CommandHandler<>)
    };

    public override string Name => nameof (HandlerRegistrationStartup);

    public override Task StartAsync(IStartupContext context)
    {
        HandlerRegistrationStartup.logger.Trace(nameof (StartAsync), Array.Empty<object>());
        IList<Type> registeredTypes1 = context.Container.GetRegisteredTypes(typeof (BELLAREN.Infrastructure.Commands.ICommandHandlerBase));
        IList<Type> registeredTypes2 = context.Container.GetRegisteredTypes(typeof (IEventHandlerBase));
        this.Register((IHandlerRegister) context.Container.Resolve<ICommandHandlerMap>(), (IEnumerable<Type>) registeredTypes1);
        this.Register((IHandlerRegister) context.Container.Resolve<IEventHandlerMap>(), (IEnumerable<Type>) registeredTypes2);
        return Task.CompletedTask;
    }

    private void Register(IHandlerRegister register, IEnumerable<Type> types)
    {
        // A missing map is only logged, so startup goes on with that kind of handler left
        // unregistered.
        if (register == null)
            HandlerRegistrationStartup.logger.Error("Register event handler are undefined!", Array.Empty<object>());
        else if (types != null)
        {
            foreach (Type type in types)
            {
                HandlerRegistrationStartup.logger.Trace("Register " + type.FullName, Array.Empty<object>());
                // The search starts at the base class, so the handler class itself is never taken
                // as a match.
                Type baseType = this.GetBaseType(type.BaseType);
                if (baseType == (Type) null)
                    HandlerRegistrationStartup.logger.Warn("Missing command type for handler: {Name}", (object) type.FullName);
                else
                    register.Register(baseType, type);
            }
        }
    }

    private Type GetBaseType(Type type)
    {
        if (type == (Type) null)
            return (Type) null;
        // Example: for H : MyBase with MyBase : CommandHandler<CreateOrder>, MyBase fails the
        // check, recursion moves to CommandHandler<CreateOrder> and returns CreateOrder; reaching
        // the null BaseType of object yields null.
        return HandlerRegistrationStartup.handlerTypes.Any(x => type.Name == x.Name && type.Namespace == x.Namespace) ? type.GenericTypeArguments[0] : this.GetBaseType(type.BaseType);
    }
}
