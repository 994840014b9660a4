using System;

namespace BELLAREN.Infrastructure.Commands;

/// <summary>
/// Oznaczenie komendy jako przeznaczonej do przesyłania za pomocą kolejki.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class QueueCommandAttribute : Attribute
{
    public string QueueName { get; }

    /// <summary>
    /// An empty name is rejected, so every queue command has a named queue.
    /// </summary>
    public QueueCommandAttribute(string queueName)
    {
        if (string.IsNullOrEmpty(queueName))
        {
            throw new ArgumentNullException(nameof(queueName));
        }

        QueueName = queueName;
    }
}
