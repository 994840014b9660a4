/*
 * Overlays a dictionary of override values on the context values provider that is current when
 * this object is built; keys not in the dictionary, and ActionSource, come from that wrapped
 * provider.
 */
using BELLAREN.Infrastructure;
using System;
using System.Collections.Generic;

namespace BELLAREN.AppCommon.Commands;

public class OverridedContextValuesProvider : IContextValuesProvider, IDisposable
{
    private readonly Dictionary<string, string> overridedValues;
    private IContextValuesProvider contextProvider;

    public OverridedContextValuesProvider(
        IContextProvider contextProvider,
        Dictionary<string, string> overridedValues)
    {
        this.overridedValues = overridedValues;
        // The current provider is captured once here, so providers set on the IContextProvider
        // later are not seen by this instance.
        this.contextProvider = contextProvider.Get();
    }

    public ActionSource ActionSource => this.contextProvider.ActionSource;

    public string GetValue(string key)
    {
        return this.overridedValues.ContainsKey(key) ? this.overridedValues[key] : this.contextProvider.GetValue(key);
    }

    public event EventHandler Disposed;

    /// <summary>
    /// Dispose object
    /// </summary>
    public void Dispose()
    {
        this.Disposed?.Invoke(this, EventArgs.Empty);
    }
}
