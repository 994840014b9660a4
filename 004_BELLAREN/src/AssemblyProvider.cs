/*
 * Supplies the process entry assembly through IAssemblyProvider by returning
 * Assembly.GetEntryAssembly unchanged.
 */
using System.Reflection;
using BELLAREN.Infrastructure.Reflection;

internal class AssemblyProvider : IAssemblyProvider
{
    #region IAssemblyProvider Members

    public Assembly GetEntryAssembly()
    {
        return Assembly.GetEntryAssembly();
    }

    #endregion
}
