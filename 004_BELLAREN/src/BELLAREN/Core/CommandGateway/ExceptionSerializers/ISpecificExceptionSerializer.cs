using System;

namespace BELLAREN.Core.CommandGateway.ExceptionSerializers
{
    /// <summary>
    /// Serializator przeznaczony dla jednego typu wyjątku (i typów pochodnych).
    /// </summary>
    public interface ISpecificExceptionSerializer : IExceptionSerializer
    {
        Type SerializedType { get; }
    }
}
