using Microsoft.Extensions.Hosting;

namespace BELLAREN.App.Host
{
    /// <summary>
    /// A startup module that configures the generic host builder before it is built.
    /// </summary>
    public interface IHostBuilderInitializer
    {
        void InitializeHostBuilder(IHostBuilder builder);
    }
}
