/*
 * Holds at most one gateway interceptor per concrete type, keyed by the lowercased full type name,
 * and returns a snapshot list of them for the pipeline.
 */
using BELLAREN.Infrastructure.CommandGateway.Interceptors;
using System;
using System.Collections.Generic;
using System.Linq;

internal class InterceptorRegistry : ICommandGatewayInterceptorsMap
{
    #region Atrybuty

    private readonly Dictionary<string, ICommandGatewayInterceptor> dictionary = new Dictionary<string, ICommandGatewayInterceptor>();

    #endregion Atrybuty

    #region Konstruktor

    public InterceptorRegistry(IEnumerable<ICommandGatewayInterceptor> interceptors)
    {
        if (interceptors != null)
            interceptors.ToList().ForEach(Register);
    }

    #endregion Konstruktor

    #region IInterceptorsMap

    public List<ICommandGatewayInterceptor> Get()
    {
        // Returns a copy, so a registration made later does not change a list already taken.
        return dictionary.Values.ToList();
    }

    public void Register(ICommandGatewayInterceptor interceptor)
    {
        if (interceptor == null)
        {
            throw new ArgumentNullException("Interceptor nie może mieć wartości NULL");
        }
        var msgIdKey = interceptor.GetType().FullName.ToLower();

        // The first registration for a type wins, and later instances of the same type are ignored
        // without error.
        if (!dictionary.ContainsKey(msgIdKey))
        {
            dictionary[msgIdKey] = interceptor;
        }
    }

    #endregion IInterceptorsMap
}
