using System.Dynamic;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// JSON serializer; the overloads that take TypeNameHandling control whether type names are
    /// written into or read from the JSON.
    /// </summary>
    public interface IJsonDataSerializer
    {
        T Deserialize<T>(string value);

        ExpandoObject DeserializeToExpandoObject(string value);

        object Deserialize(System.Type T, string value);

        string Serialize(object o);

        //Metody zwracające definicję typu obiektu

        T Deserialize<T>(string value, TypeNameHandling typeNameHandling);

        object Deserialize(System.Type T, string value, TypeNameHandling typeNameHandling);

        string Serialize(object o, TypeNameHandling typeNameHandling);
    }


    /// <summary>
    /// Its members match the well-known Json.NET options of the same names.
    /// </summary>
    public enum TypeNameHandling
    {
        /// <summary>
        /// Do not include type name information.
        /// </summary>
        None,

        /// <summary>
        /// Include type name when deserializing or serializing polymorphic types, such as a property with a base object type but a non-base value.
        /// </summary>
        Objects,

        /// <summary>
        /// Include type names inside collections for deserialization. Type names are read after array values.Only collections with element types that can be non-base values, such as Object, are affected. Serialization is like Objects.
        /// </summary>
        Arrays,

        /// <summary>
        /// Always include type names when serializing. Type names are written before array and object values. Object values are written with $type property, array values are wrapped in an object with $type and $values properties. When deserializing the behavior matches Arrays.
        /// </summary>
        All,

        /// <summary>
        /// Include type name when the type doesn't match the declared type. For deserialization, type names are expected to be read along values like Arrays. Serialization is like All but specifically with arrays.
        /// </summary>
        Auto
    }
}
