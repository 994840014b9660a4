/*
 * Extends Json.NET's default contract resolution so that a type with a constructor marked
 * SerializationConstructorAttribute is created through that constructor, public or not. For each
 * object contract it looks up, once per type, the marked constructor with the most parameters,
 * installs it as the creator and rebuilds the creator parameters from the contract's properties.
 * Types without a marked constructor keep the default contract.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BELLAREN.Infrastructure.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

internal class PrivateConstructorContractResolver : DefaultContractResolver
{
    private readonly ConcurrentDictionary<Type, ConstructorInfo> constructorInfoCache =
        new ConcurrentDictionary<Type, ConstructorInfo>();

    protected override JsonObjectContract CreateObjectContract(Type objectType)
    {
        var contract = base.CreateObjectContract(objectType);

        // GetOrAdd also stores a null result, so a type with no marked constructor is not searched
        // again.
        var ctor = constructorInfoCache.GetOrAdd(objectType, GetConstructor);

        // CreateConstructorParameters can create new instances of JsonProperties,
        // so we copy those, to the contract.CreatorParameters
        if (ctor is null)
        {
            return contract;
        }

        contract.DefaultCreatorNonPublic = true;
        contract.OverrideCreator = CreateConstructor(ctor);
        contract.CreatorParameters.Clear();
        foreach (var prop in CreateConstructorParameters(ctor, contract.Properties))
        {
            contract.CreatorParameters.Add(prop);
        }

        return contract;
    }


    private static ConstructorInfo GetConstructor(Type objectType)
    {
        // OrderBy is stable, so among marked constructors sharing the highest parameter count the
        // last one in reflection order wins; no marked constructor gives null.
        return GetConstructors(objectType)
              .OrderBy(ctor => ctor.GetParameters().Length)
              .ToList()
              .LastOrDefault();                        // need exceptions with max parameters to be serialized correctly
    }

    private static ObjectConstructor<object> CreateConstructor(MethodBase constructorInfo)
    {
        if (constructorInfo is ConstructorInfo ctorInfo)
        {
            // Json.NET passes the arguments in CreatorParameters order, which is why that list is
            // rebuilt from this same constructor.
            return parametrizedArguments => ctorInfo.Invoke(parametrizedArguments);
        }
        return parametrizedArguments => constructorInfo.Invoke(null, parametrizedArguments);
    }

    private static IEnumerable<ConstructorInfo> GetConstructors(Type objectType)
    {
        return objectType
              .GetConstructors(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
              .Where(ctor => ctor.IsDefined(typeof(SerializationConstructorAttribute), true));
    }
}
