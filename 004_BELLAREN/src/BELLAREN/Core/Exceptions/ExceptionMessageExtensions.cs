using System;
using System.Reflection;

namespace Bellaren.Core.Exceptions
{
    /// <summary>
    /// Ustawia treść wyjątku po jego utworzeniu (np. po deserializacji).
    /// </summary>
    public static class ExceptionMessageExtensions
    {
        private static readonly FieldInfo MessageField = typeof(Exception).GetField("_message", BindingFlags.Instance | BindingFlags.NonPublic);

        public static void SetMessage(this Exception exception, string message)
        {
            MessageField.SetValue(exception, message);
        }
    }
}
