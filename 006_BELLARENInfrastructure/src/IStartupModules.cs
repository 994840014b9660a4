using System;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// The application's startup modules: loaded by Setup, brought through their stages by Run, and
    /// visited in order by Each / EachAsync.
    /// </summary>
    public interface IStartupModules
    {
        void AddStartupModule(IStartupModule module);

        void Each(Action<IStartupModule> action, string actionName);

        Task EachAsync(Func<IStartupModule, Task> action, string actionName);

        void Setup();

        void Run();
    }
}
