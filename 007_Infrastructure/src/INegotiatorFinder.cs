/// <summary>
/// Returns the IBodyReader matched to a given MIME type string.
/// </summary>
internal interface INegotiatorFinder
{
	IBodyReader FindNegotiator(string mimeType);
}
