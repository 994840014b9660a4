/*
 * Returns the known HttpCommandDescriptor entries as a read-only collection.
 */
using System.Collections.Generic;

internal interface IRouteSource
{
	IReadOnlyCollection<HttpCommandDescriptor> GetHandlers();
}
