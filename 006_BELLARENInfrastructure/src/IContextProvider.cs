namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Stos źródeł wartości kontekstu; bieżące jest ostatnio ustawione.
    /// </summary>
    public interface IContextProvider
    {
        void Set(IContextValuesProvider provider);

        IContextValuesProvider Get();

        void RemoveProvider(IContextValuesProvider provider);
    }
}
