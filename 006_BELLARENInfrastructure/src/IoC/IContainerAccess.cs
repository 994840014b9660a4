namespace BELLAREN.Infrastructure.IoC
{
    /// <summary>
    /// Gives access to the built application container.
    /// </summary>
    public interface IContainerAccess
    {
        IContainer Container { get; }
    }
}
