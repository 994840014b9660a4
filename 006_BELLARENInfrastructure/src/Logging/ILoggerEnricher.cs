using System;

namespace BELLAREN.Infrastructure.Logging
{
    /// <summary>
    /// Adds a property to every log event written while the returned object is not disposed.
    /// </summary>
    public interface ILoggerEnricher
    {
        IDisposable PushProperty(string name, object value, bool destructureObjects);
    }
}
