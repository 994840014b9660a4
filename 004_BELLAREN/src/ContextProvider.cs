/*
 * Keeps a stack of context values providers in which the most recently set one is current. A
 * provider removes itself by raising Disposed, after which the one beneath it becomes current
 * again.
 */
using BELLAREN.Infrastructure;
using System.Collections.Generic;
using System.Linq;

internal class ContextProvider : IContextProvider
{
    private readonly List<IContextValuesProvider> stack = new List<IContextValuesProvider>();
    private IContextValuesProvider current;

    public void Set(IContextValuesProvider provider)
    {
        provider.Disposed += new System.EventHandler(this.OnDisposed);
        this.stack.Add(provider);
        this.current = this.stack.Last<IContextValuesProvider>();
    }

    private void OnDisposed(object sender, System.EventArgs e)
    {
        this.RemoveProvider((IContextValuesProvider) sender);
        ((IContextValuesProvider) sender).Disposed -= new System.EventHandler(this.OnDisposed);
    }

    public IContextValuesProvider Get() => this.current;

    public void RemoveProvider(IContextValuesProvider provider)
    {
        if (provider == null)
            return;
        this.stack.Remove(provider);
        // Removal can happen out of order; LastOrDefault keeps the newest remaining provider
        // current, or null once the stack is empty.
        this.current = this.stack.LastOrDefault<IContextValuesProvider>();
    }
}
