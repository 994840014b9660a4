/// <summary>
/// Maps a text string to its normalized form as each implementation defines it.
/// </summary>
internal interface ITextNormalizer
{
    string Normalize(string text);
}
