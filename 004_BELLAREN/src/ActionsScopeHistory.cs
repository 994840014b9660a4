/*
 * Records a '|'-joined trail of action hash codes, so that a scope can carry on the trail of an
 * enclosing scope.
 */
using BELLAREN.Infrastructure;
using System.Collections.Generic;

internal class ActionsScopeHistory : IActionsScopeHistory
{
    private List<string> path = new List<string>();

    public string GetPath() => string.Join<string>('|', (IEnumerable<string>) this.path);

    public void Register(IAction action)
    {
        if (action == null)
            return;
        this.path.Add(((object) action).GetHashCode().ToString());
    }

    public void Register(IActionsScopeHistory previous, IAction action)
    {
        if (previous != null)
            this.path.Add(previous.GetPath());
        this.Register(action);
    }
}
