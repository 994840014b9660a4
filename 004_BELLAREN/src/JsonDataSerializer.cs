using System;
using System.Dynamic;
using BELLAREN.Infrastructure;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// <see cref="IJsonDataSerializer"/> over Newtonsoft.Json; objects are created through their
/// private constructors where they have one (<see cref="PrivateConstructorContractResolver"/>).
/// </summary>
internal class JsonDataSerializer : IJsonDataSerializer
{
    private static readonly PrivateConstructorContractResolver contractResolver = new PrivateConstructorContractResolver();

    private static JsonSerializerSettings Settings(BELLAREN.Infrastructure.TypeNameHandling typeNameHandling)
    {
        return new JsonSerializerSettings
        {
            ContractResolver = contractResolver,
            // The members of both enums have the same names.
            TypeNameHandling = Enum.Parse<Newtonsoft.Json.TypeNameHandling>(typeNameHandling.ToString())
        };
    }

    public T Deserialize<T>(string value)
    {
        return Deserialize<T>(value, BELLAREN.Infrastructure.TypeNameHandling.None);
    }

    public ExpandoObject DeserializeToExpandoObject(string value)
    {
        return JsonConvert.DeserializeObject<ExpandoObject>(value, new ExpandoObjectConverter());
    }

    public object Deserialize(Type T, string value)
    {
        return Deserialize(T, value, BELLAREN.Infrastructure.TypeNameHandling.None);
    }

    public string Serialize(object o)
    {
        return Serialize(o, BELLAREN.Infrastructure.TypeNameHandling.None);
    }

    public T Deserialize<T>(string value, BELLAREN.Infrastructure.TypeNameHandling typeNameHandling)
    {
        return JsonConvert.DeserializeObject<T>(value, Settings(typeNameHandling));
    }

    public object Deserialize(Type T, string value, BELLAREN.Infrastructure.TypeNameHandling typeNameHandling)
    {
        return JsonConvert.DeserializeObject(value, T, Settings(typeNameHandling));
    }

    public string Serialize(object o, BELLAREN.Infrastructure.TypeNameHandling typeNameHandling)
    {
        return JsonConvert.SerializeObject(o, Settings(typeNameHandling));
    }
}
