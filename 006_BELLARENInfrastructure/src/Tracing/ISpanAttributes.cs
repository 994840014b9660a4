/*
 * Holds typed key/value attributes for spans and events. Each SetAttribute overload returns
 * ISpanAttributes, so calls can be chained.
 */
namespace BELLAREN.Infrastructure.Tracing;

public interface ISpanAttributes
{
    ISpanAttributes SetAttribute(string key, string value);
    ISpanAttributes SetAttribute(string key, bool value);
    ISpanAttributes SetAttribute(string key, int value);
    ISpanAttributes SetAttribute(string key, long value);
    ISpanAttributes SetAttribute(string key, double value);
    ISpanAttributes SetAttribute(string key, string[] values);
    ISpanAttributes SetAttribute(string key, int[] values);
    ISpanAttributes SetAttribute(string key, long[] values);
    ISpanAttributes SetAttribute(string key, double[] values);
    /// <summary>
    /// Returns object, so callers must cast the value back to the type they stored.
    /// </summary>
    object GetAttribute(string key);
}
