/// <summary>
/// Mutable value pair of an integer width and height.
/// </summary>
internal struct Size2D
{
    public int Width;
    public int Height;
}
