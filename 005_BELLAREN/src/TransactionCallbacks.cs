/*
 * Holds the after-commit and rollback callbacks collected from nested ScopedDbTransaction commits
 * until the outermost one runs them. The Add methods append the given items in order and ignore
 * null or empty lists. The Get methods return the live lists, which the caller's pipeline empties
 * as it runs them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

internal class TransactionCallbacks
{
    private string _idTransaction = Guid.NewGuid().ToString();
    private System.Collections.Generic.IList<Func<Task>> _afterCommitList = new System.Collections.Generic.List<Func<Task>>();
    private System.Collections.Generic.IList<Func<Task>> _rollbackList = new System.Collections.Generic.List<Func<Task>>();
    
    public void AddAfterCommit(System.Collections.Generic.IList<Func<Task>> listProces) {
        CleareAfterCommitList(_afterCommitList,listProces);
    }
    
    public System.Collections.Generic.IList<Func<Task>> GetAfterCommit()
    {
        return _afterCommitList;
    }
    
    public void AddRollback(System.Collections.Generic.IList<Func<Task>> listProces) {
        CleareAfterCommitList(_rollbackList, listProces);
    }
    
    public System.Collections.Generic.IList<Func<Task>> GetRollback()
    {
        return _rollbackList;
    }
    
    public void Clear()
    {
        // Replaces the lists rather than emptying them, so a list obtained earlier from a Get
        // method keeps its contents.
        _afterCommitList = new System.Collections.Generic.List<Func<Task>>();
        _rollbackList = new System.Collections.Generic.List<Func<Task>>();
    }
    
    private void CleareAfterCommitList(IList<Func<Task>> oldList, IList<Func<Task>> newList)
    {
        if (newList != null && newList.Count > 0)
        {
            foreach (var proces in newList)
            {
                oldList.Add(proces);
            }
        }
    }
}
