namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Ścieżka akcji wykonanych w zakresie i jego przodkach.
    /// </summary>
    public interface IActionsScopeHistory
    {
        string GetPath();

        void Register(IAction action);

        void Register(IActionsScopeHistory previous, IAction action);
    }
}
