/*
 * Binary serializer that turns objects into byte arrays and back, by runtime type or generic type.
 */
namespace BELLAREN.Infrastructure
{
    public interface IDataSerializer
    {
        object Deserialize(byte[] data, System.Type dataType);

        T Deserialize<T>(byte[] data);

        byte[] Serialize(object value);
    }
}
