/*
 * Picks a serializer for an exception type. It first looks in the injected per-type serializers,
 * falling back to the nearest registered base type or interface. Failing that, it uses the one
 * general serializer, but only when the type has a constructor marked with
 * SerializationConstructorAttribute. Both lookups cache their answers, so reflection and the
 * base-type search run at most once per exception type.
 */
using System;
using System.Collections.Concurrent;
using BELLAREN.Core.CommandGateway.ExceptionSerializers;
using System.Reflection;
using BELLAREN.Infrastructure.Exceptions;
using System.Collections.Generic;
using System.Linq;

#nullable enable

internal class ExceptionSerializerFactory : IExceptionSerializerFactory
{
    /// <summary>
    /// Built once from every type in the assemblies loaded at that moment; types seen later are
    /// checked on demand and stored as true or false.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, bool> CachedIsMatched = new(
        AppDomain.CurrentDomain.GetAssemblies().SelectMany(GetLoadableTypes).Where(IsMatched).ToDictionary(t => t, t => true)
    );
    private static bool IsMatched(Type t) => typeof(Exception).IsAssignableFrom(t) && t.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Any(ci => ci.CustomAttributes.Any(ca => ca.AttributeType == typeof(SerializationConstructorAttribute)));
    private static IEnumerable<Type> GetLoadableTypes(Assembly a)
    {
        try { return a.GetTypes(); }
        catch (ReflectionTypeLoadException e) { return e.Types.OfType<Type>(); }
    }
    
    private readonly ConcurrentDictionary<Type, ISpecificExceptionSerializer> _cachedSerializersMap;
    private readonly IExceptionSerializer _exceptionSerializer;
    
    public ExceptionSerializerFactory(IExceptionSerializer objectSerializer, IList<ISpecificExceptionSerializer> serializers)
    {
        _exceptionSerializer = objectSerializer;
        // ToDictionary throws if two serializers report the same SerializedType.
        _cachedSerializersMap = new ConcurrentDictionary<Type, ISpecificExceptionSerializer>(serializers.ToDictionary(s => s.SerializedType, s => s));
    }
    
    public IExceptionSerializer Get<TException>() where TException : Exception => Get(typeof(TException));

    /// <summary>
    /// A null from the map, including a cached null, falls through to the general serializer check.
    /// </summary>
    public IExceptionSerializer? Get(Type exceptionType) => GetFromMap(exceptionType) ?? GetSerializable(exceptionType);
    
    private IExceptionSerializer? GetFromMap(Type exceptionType) => _cachedSerializersMap.TryGetValue(exceptionType, out var serializer) ? serializer : TryToGetNext(exceptionType);

    private IExceptionSerializer? GetSerializable(Type exceptionType)
    {
        if (CachedIsMatched.TryGetValue(exceptionType, out var matched))
        {
            if (!matched) return null;
            return _exceptionSerializer;
        }

        matched = IsMatched(exceptionType);
        CachedIsMatched[exceptionType] = matched;
        
        if (!matched) return null;
        
        return _exceptionSerializer;
    }
    
    private IExceptionSerializer? TryToGetNext(Type exceptionType)
    {
        // Candidates are registered types assignable from the requested one, that is, its base
        // classes, interfaces or the type itself.
        var candidates = _cachedSerializersMap
            .Where(kv => kv.Key.IsAssignableFrom(exceptionType))
            .ToList();
        // Ranks each candidate by how many candidates it derives from or equals. For
        // FileNotFoundException with Exception and IOException registered, Exception scores 1 and
        // IOException scores 2, so IOException wins.
        var mostConcretelyMatchedSerializer = candidates
            .OrderByDescending(kv => candidates.Count(i => i.Key.IsAssignableFrom(kv.Key)))
            .FirstOrDefault();
        
        // Caches the result even when it is null, so the scan is not repeated for this type.
        _cachedSerializersMap[exceptionType] = mostConcretelyMatchedSerializer.Value;
        
        return mostConcretelyMatchedSerializer.Value;
    }
}
