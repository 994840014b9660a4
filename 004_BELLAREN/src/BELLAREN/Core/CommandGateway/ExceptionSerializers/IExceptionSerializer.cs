using System;

namespace BELLAREN.Core.CommandGateway.ExceptionSerializers
{
    /// <summary>
    /// Serializacja wyjątku przesyłanego w odpowiedzi błędu usługi.
    /// </summary>
    public interface IExceptionSerializer
    {
        Exception Deserialize(string serializedException, Type strictType);

        string Serialize(Exception exception);
    }
}
