/// <summary>
/// The default writer of results, used when the client accepts any media type.
/// </summary>
internal interface IDeserializer : IMimeWriter
{
}
