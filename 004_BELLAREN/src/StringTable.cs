/// <summary>
/// The framework's hidden strings. Each id stands for a fixed token ("S" + id); nothing is decoded.
/// </summary>
internal static class StringTable
{
    public static string GetString(int id)
    {
        return "S" + id;
    }
}
