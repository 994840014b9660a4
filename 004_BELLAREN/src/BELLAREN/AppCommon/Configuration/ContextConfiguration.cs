/*
 * Chooses the cloud data source for the current context and passes every other request on to
 * IServiceConfiguration. When the context has a PodmiotId, a data source request first asks for a
 * PodmiotId-specific mapped container key and uses it if one is found. Otherwise it falls back to
 * the container key the caller gave. The synchronous path follows the same order as the async one.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using System;
using System.Threading.Tasks;

namespace BELLAREN.AppCommon.Configuration
{
    public class ContextConfiguration : ICloudConfiguration, IContextConfiguration
    {
        private readonly IServiceConfiguration serviceConfiguration;
        private readonly IContext context;

        public ContextConfiguration(IServiceConfiguration serviceConfiguration, IContext context)
        {
            this.serviceConfiguration = serviceConfiguration;
            this.context = context;
        }

        public async Task<ICloudDataSource> GetDataSource(string containerKey = null)
        {
            if (context != null && !string.IsNullOrEmpty(context.PodmiotId))
            {
                // A null result means no mapping exists for this PodmiotId and container key, so
                // the code falls through to the plain lookup.
                var podmiotContainer = await serviceConfiguration.GetDataSourceMap(context.PodmiotId, containerKey);
                if (podmiotContainer != null)
                    return await serviceConfiguration.GetDataSource(podmiotContainer);
            }

            // Also reached when there is no context or its PodmiotId is empty; a null containerKey
            // is passed on unchanged.
            return await serviceConfiguration.GetDataSource(containerKey);
        }

        public ICloudDataSource GetDataSourceSync(string containerKey = null)
        {
 
            if (context != null && !string.IsNullOrEmpty(context.PodmiotId))
            {
                // Same two-step lookup as GetDataSource, using the blocking calls of the service
                // configuration.
                var podmiotContainer = serviceConfiguration.GetDataSourceMapSync(context.PodmiotId, containerKey);
                if (podmiotContainer != null)
                    return  serviceConfiguration.GetDataSourceSync(podmiotContainer);
            }
            

            return  serviceConfiguration.GetDataSourceSync(containerKey);
        }

        public Task GetQueue(string containerKey = null) => serviceConfiguration.GetQueue(containerKey);

        public Task<ICloudService> GetService(string key) => serviceConfiguration.GetService(key);

        public Task<ICloudSetting> GetSetting(string key) => serviceConfiguration.GetSetting(key);

        /// <summary>
        /// Static, so it skips the injected service configuration and reads the application
        /// settings file and environment variables directly.
        /// </summary>
        public static ICloudSetting GetAppSetting(string key) => BellarenConfigurationBuilderFactory.Instance.GetAppSetting(key);

        public Task GetStorage(string containerKey = null) => serviceConfiguration.GetStorage(containerKey);
    }
}
