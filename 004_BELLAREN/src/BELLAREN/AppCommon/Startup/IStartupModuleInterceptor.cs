/*
 * Hook given a startup module and the name of an action, meant for the point after that action.
 */
using BELLAREN.Infrastructure;

namespace BELLAREN.AppCommon.Startup
{
    public interface IStartupModuleInterceptor
    {
        void AfterAction(IStartupModule module, string action);
    }
}
