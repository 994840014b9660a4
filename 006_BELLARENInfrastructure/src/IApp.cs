/*
 * Minimal application contract that exposes only a name.
 */
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure
{
    public interface IApp
    {
        string Name { get; }
    }
}
