/// <summary>
/// Defines the Main entry point, whose body is empty.
/// </summary>
internal class Program
{
    public static void Main(string[] args)
    {
    }
}
