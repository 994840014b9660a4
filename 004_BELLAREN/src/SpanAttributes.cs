/*
 * Holds a mutable attribute set backed by an ActivityTagsCollection; the tracer and spans read
 * Tags directly, which is why they accept only this implementation. Every typed SetAttribute boxes
 * its value and writes through the indexer, so a later write to the same key replaces the earlier
 * value.
 */
using BELLAREN.Infrastructure.Tracing;
using System.Collections.Generic;
using System.Diagnostics;

internal class SpanAttributes : ISpanAttributes
{
	internal ActivityTagsCollection Tags => tagsCollection;

	private readonly ActivityTagsCollection tagsCollection = new();

	public SpanAttributes() 
	{ }

	public SpanAttributes(IEnumerable<KeyValuePair<string, object>> attributes)
	{
		// The field initializer has already created an empty collection, so a null source leaves
		// the attributes empty.
		if (attributes is not null)
		{
			tagsCollection = new ActivityTagsCollection(attributes);
		}
	}

	public ISpanAttributes SetAttribute(string attributeKey, string attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpanAttributes SetAttribute(string attributeKey, bool attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpanAttributes SetAttribute(string attributeKey, int attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpanAttributes SetAttribute(string attributeKey, long attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpanAttributes SetAttribute(string attributeKey, double attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpanAttributes SetAttribute(string attributeKey, string[] attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpanAttributes SetAttribute(string attributeKey, int[] attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpanAttributes SetAttribute(string attributeKey, long[] attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpanAttributes SetAttribute(string attributeKey, double[] attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	/// <summary>
	/// Returns null when the key is missing.
	/// </summary>
	public object GetAttribute(string attributeKey) => Tags[attributeKey];

	private void SetAttribute(string attributeKey, object attributeValue)
	{
		// The ActivityTagsCollection indexer removes the key when the value is null, so setting a
		// null string or array drops the attribute.
		Tags[attributeKey] = attributeValue;
	}
}
