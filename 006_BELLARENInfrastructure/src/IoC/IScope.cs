namespace BELLAREN.Infrastructure.IoC
{
    /// <summary>
    /// Obiekt, któremu ustawia się zakres kontenera.
    /// </summary>
    public interface IScope
    {
        IContainerScope Scope { set; }
    }
}
