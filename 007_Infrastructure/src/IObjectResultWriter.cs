/*
 * Writers of this kind claim the object type unless they declare their own.
 */
using System;

internal interface IObjectResultWriter : IResultWriter
{
	/// <inheritdoc />
	Type IResultWriter.ResultType
	{
		get
		{
			return typeof(object);
		}
	}
}
