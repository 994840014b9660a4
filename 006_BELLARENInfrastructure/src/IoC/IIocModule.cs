namespace BELLAREN.Infrastructure.IoC
{
    /// <summary>
    /// Marks the startup module that provides the application container.
    /// </summary>
    public interface IIocModule
    {
    }
}
