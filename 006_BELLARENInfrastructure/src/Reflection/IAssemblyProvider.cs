/*
 * Exposes the program's entry assembly behind an interface so callers can substitute it.
 */
using System.Reflection;

namespace BELLAREN.Infrastructure.Reflection;

public interface IAssemblyProvider
{
    Assembly GetEntryAssembly();
}
