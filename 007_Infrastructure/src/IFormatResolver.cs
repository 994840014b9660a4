/*
 * Maps a StringValues input, which may hold several strings, to one IMimeWriter.
 */
using Microsoft.Extensions.Primitives;

internal interface IFormatResolver
{
	IMimeWriter ResolveWriter(StringValues data);
}
