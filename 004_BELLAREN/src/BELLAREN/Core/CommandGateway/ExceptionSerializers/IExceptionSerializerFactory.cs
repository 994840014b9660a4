using System;

namespace BELLAREN.Core.CommandGateway.ExceptionSerializers
{
    /// <summary>
    /// Wybiera serializator dla typu wyjątku; null, gdy typu nie da się odtworzyć.
    /// </summary>
    public interface IExceptionSerializerFactory
    {
        IExceptionSerializer Get<TException>() where TException : Exception;

        IExceptionSerializer Get(Type exceptionType);
    }
}
