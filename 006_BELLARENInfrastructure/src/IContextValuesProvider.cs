using System;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Źródło wartości kontekstu (użytkownik, podmiot, komenda, transakcja) dla zakresu.
    /// </summary>
    public interface IContextValuesProvider
    {
        ActionSource ActionSource { get; }

        string GetValue(string key);

        event EventHandler Disposed;
    }
}
