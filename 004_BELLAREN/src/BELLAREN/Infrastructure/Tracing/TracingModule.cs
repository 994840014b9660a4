/*
 * Sets up OpenTelemetry tracing at startup. Configure registers a composite configurer and seven
 * tracer provider configurers as singletons. StartAsync reads the tracing options, builds a
 * TracerProvider through the composite and installs ActivityTracerProvider as the default
 * provider. When the options mark tracing as off, no provider is built and the default provider is
 * left unchanged. Stop flushes and shuts down the provider kept in the static field, if one was
 * built.
 */
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Tracing;
using BELLAREN.Infrastructure.Tracing.Options;
using Microsoft.Extensions.Configuration;
using OpenTelemetry;
using OpenTelemetry.Metrics;
using OpenTelemetry.Trace;
using System.Data.Common;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Tracing
{
    public class TracingModule : StartupModuleBase
    {
        private static TracerProvider _tracerProvider = null;

        public override string Name => StringTable.GetString(26597);

        public override void Configure(IRegistrationBuilder builder)
        {
            builder.Register<CompositeTracingConfigurer>().As<ConfigurerBase>().Singleton();

            builder.Register<ResourceTracingConfigurer>().As<ITracerProviderConfigurer>().Singleton();
            builder.Register<AspNetCoreTracingConfigurer>().As<ITracerProviderConfigurer>().Singleton();
            builder.Register<HttpClientTracingConfigurer>().As<ITracerProviderConfigurer>().Singleton();
            builder.Register<EfCoreTracingConfigurer>().As<ITracerProviderConfigurer>().Singleton();
            builder.Register<ConsoleExporterConfigurer>().As<ITracerProviderConfigurer>().Singleton();
            builder.Register<OtlpExporterConfigurer>().As<ITracerProviderConfigurer>().Singleton();
            builder.Register<SamplerConfigurer>().As<ITracerProviderConfigurer>().Singleton();
        }

        public override async Task StartAsync(IStartupContext context)
        {
            var logger = context.Container.Resolve<IBellarenConfigurationBuilder>();
            // Get returns null when the section is absent, which IsTracingDisabled treats as
            // tracing off.
            var options = logger.Build(StringTable.GetString(26175)).Get<TracingOptions>();

            if (IsTracingDisabled(options))
            {
                return;
            }

            _tracerProvider = (await ConfigureOptions(context, options)).Build();
            TraceManager.SetDefaultProvider(new ActivityTracerProvider());
        }

        private static async Task<TracerProviderBuilder> ConfigureOptions(IStartupContext context, TracingOptions options)
        {
            // The provider only listens to the source name added here, so spans from
            // ActivityTracerProvider reach exporters only if its source carries a matching name.
            var tracerProviderBuilder = Sdk.CreateTracerProviderBuilder()
                .AddSource(StringTable.GetString(26167));

            return await context.Container.Resolve<ConfigurerBase>().ConfigureAsync(options, tracerProviderBuilder);
        }

        private static bool IsTracingDisabled(TracingOptions options)
        {
            // Tracing is off when there are no options, when the list of enabled exporters is
            // empty, or when the sampler strategy is the none sampler.
            var isTracingDisabled = options == null || options.Exporters.Enabled.Length == 0 ||
                options.Sampler.Strategy == TracingSamplerStrategyOptions.NoneSampler;

            return isTracingDisabled;
        }

        public override void Stop()
        {
            // Flushing before shutdown exports spans that are still buffered.
            _tracerProvider?.ForceFlush();
            _tracerProvider?.Shutdown();
        }
    }
}
