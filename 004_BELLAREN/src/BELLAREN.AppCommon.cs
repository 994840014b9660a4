/*
 * Builds an OpenTelemetry tracer provider from TracingOptions through ITracerProviderConfigurer
 * steps, each taking the TracerProviderBuilder and returning it with its own part added.
 * CompositeTracingConfigurer passes one builder through the injected steps in turn. The other
 * steps check the enabled source or exporter lists, then register ASP.NET Core, EF Core or
 * HttpClient instrumentation, set the sampler, describe the service resource, or add console and
 * OTLP exporters. Several invalid settings raise InvalidConfigurationException while configuring.
 * The HttpClient filters run later, once per outgoing request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Reflection;
using BELLAREN.Infrastructure.Tracing.Options;
using OpenTelemetry.Exporter;
using OpenTelemetry.Instrumentation.EntityFrameworkCore;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;

/// <summary>
/// Runs every injected step in enumeration order, so the order of registration decides which step
/// sees the builder first. An empty sequence returns the builder unchanged.
/// </summary>
internal class CompositeTracingConfigurer : ConfigurerBase, ITracerProviderConfigurer
{
    private readonly IEnumerable<ITracerProviderConfigurer> m_afterSteps;

    public CompositeTracingConfigurer(IEnumerable<ITracerProviderConfigurer> afterSteps)
    {
        m_afterSteps = afterSteps;
    }

    public async Task<TracerProviderBuilder> ConfigureAsync(TracingOptions options, TracerProviderBuilder builder)
    {
        foreach (ITracerProviderConfigurer step in m_afterSteps)
        {
            // Each step gets the builder returned by the previous one, because a step may hand
            // back a different builder instance than the one it received.
            builder = await step.ConfigureAsync(options, builder);
        }

        return builder;
    }
}
internal class AspNetCoreTracingConfigurer : ITracerProviderConfigurer
{
    public Task<TracerProviderBuilder> ConfigureAsync(TracingOptions options, TracerProviderBuilder builder)
    {
        if (!options.Sources.Enabled.Contains(TracingSourceTypes.AspNetCore))
        {
            return Task.FromResult(builder);
        }

        // When RecordRequests is false the instrumentation is still added, but its filter rejects
        // every incoming request, so no request spans are produced.
        builder = builder.AddAspNetCoreInstrumentation(o =>
        {
            if (!options.Sources.AspNetCore.RecordRequests)
            {
                o.Filter = static _ => false;
            }
        });

        return Task.FromResult(builder);
    }
}
internal class EfCoreTracingConfigurer : ITracerProviderConfigurer
{
    public Task<TracerProviderBuilder> ConfigureAsync(TracingOptions options, TracerProviderBuilder builder)
    {
        if (!options.Sources.Enabled.Contains(TracingSourceTypes.EfCore))
        {
            return Task.FromResult(builder);
        }

        builder = builder.AddEntityFrameworkCoreInstrumentation(o => SetEntityFrameworkCoreInstrumentationOptions(options, o));

        return Task.FromResult(builder);
    }

    private static void SetEntityFrameworkCoreInstrumentationOptions(TracingOptions options, EntityFrameworkInstrumentationOptions instrumentationOptions)
    {
        AlterActivityFromDbCommand(options, instrumentationOptions);
    }

    private static void AlterActivityFromDbCommand(TracingOptions options, EntityFrameworkInstrumentationOptions configureEfInstrumentationOptions)
    {
        TracingEfCoreInstrumentationOptions efCoreOptions = options.Sources.EfCore;
        // Leaves EnrichWithIDbCommand unset when EF Core options are missing or both flags are
        // off, so commands are not inspected at all.
        if (efCoreOptions is null ||
            (!efCoreOptions.SetOperationAttribute && !efCoreOptions.SetStatementAttribute))
        {
            return;
        }

        // The callback runs once per database command and reads options.Sources.EfCore again each
        // time, so the flags are checked at enrichment time, not only when this is set up.
        configureEfInstrumentationOptions.EnrichWithIDbCommand = (activity, cmd) =>
        {
            if (options.Sources.EfCore.SetOperationAttribute && TryExtractProvisionalSqlOperationName(cmd, out string operation))
            {
                // The tag key comes from StringTable; the value is only set when an operation name
                // could be extracted.
                activity.SetTag(StringTable.GetString(26202), operation);
            }

            if (options.Sources.EfCore.SetStatementAttribute)
            {
                activity.SetTag(StringTable.GetString(25922), cmd.CommandText);
            }
        };
    }

    /// <summary>
    /// Returns true with a non-empty name only for command text that begins with the exact,
    /// case-sensitive prefix "SELECT". Any other text yields false and null.
    /// </summary>
    private static bool TryExtractProvisionalSqlOperationName(IDbCommand command, [NotNullWhen(true)] out string operationName)
    {
        ReadOnlySpan<char> sql = command.CommandText.AsSpan();
        const string queryElementStarter = "SELECT";
        if (sql.StartsWith(queryElementStarter))
        {
            // find where the first element is after the starter
            var queryWalker = new CommandTextReader(sql);
            // The name is taken from the first element CommandTextReader yields after one
            // MoveNext.
            queryWalker.MoveNext();

            ReadOnlySpan<char> firstElement = queryWalker.Current;
            // Drops the first three characters of that element. Whatever remains, if not empty,
            // becomes the operation name.
            ReadOnlySpan<char> operationNameSpan = firstElement[3..];

            if (operationNameSpan.Length > 0)
            {
                // return the value as string
                operationName = operationNameSpan.ToString();

                return true;
            }
        }

        operationName = null;

        return false;
    }
}
internal class HttpClientTracingConfigurer : ITracerProviderConfigurer
{
    public Task<TracerProviderBuilder> ConfigureAsync(TracingOptions options, TracerProviderBuilder builder)
    {
        if (!options.Sources.Enabled.Contains(TracingSourceTypes.HttpClient))
        {
            return Task.FromResult(builder);
        }

        builder = builder.AddHttpClientInstrumentation(o =>
        {
            // Filters are installed only when some request may need rejecting. Otherwise every
            // HttpClient request is traced.
            if (NeedsFilteringOriginatingRequests(options))
            {
                // Only register Http calls that need to be tracked.
                o.FilterHttpRequestMessage = request => ShouldRequestBeTracked(request.RequestUri, options);
                o.FilterHttpWebRequest = request => ShouldRequestBeTracked(request.RequestUri, options);
            }

            o.RecordException = options.Sources.HttpClient.RecordException;
        });

        return Task.FromResult(builder);
    }

    /// <summary>
    /// True when recording is switched off or either domain list is set. ShouldRequestBeTracked
    /// relies on this: with RecordRequests on, it is only reached when a list exists.
    /// </summary>
    private static bool NeedsFilteringOriginatingRequests(TracingOptions options)
    {
        static bool NeedsToFilterOriginatingRequests(TracingOptions options)
        {
            return !options.Sources.HttpClient.RecordRequests
                   || options.Sources.HttpClient.IncludeDomains != null
                   || options.Sources.HttpClient.ExcludeDomains != null;
        }

        return NeedsToFilterOriginatingRequests(options);
    }

    private static bool ShouldRequestBeTracked(Uri requestUri, TracingOptions options)
    {
        static bool IsIncludedRequest(Uri requestUri, TracingOptions options)
        {
            // With recording off, every request is rejected, whatever the domain lists hold.
            if (!options.Sources.HttpClient.RecordRequests)
            {
                return false;
            }

            // IncludeDomains wins over ExcludeDomains when both are set. Matching is against
            // Uri.Authority, that is the host plus the port when it is not the scheme's default,
            // so a request on a non-default port must be listed with its port.
            if (options.Sources.HttpClient.IncludeDomains is not null)
            {
                return options.Sources.HttpClient.IncludeDomains!.Contains(requestUri.Authority);
            }

            if (options.Sources.HttpClient.ExcludeDomains is not null)
            {
                return !options.Sources.HttpClient.ExcludeDomains!.Contains(requestUri.Authority);
            }

            // Reached only when RecordRequests is on and neither list is set. The filters are not
            // installed in that case, so this only fires if the options change after
            // configuration.
            throw new InvalidOperationException("Expecting to have either IncludeDomains or ExcludeDomains specified.");
        }

        return IsIncludedRequest(requestUri, options);
    }
}
internal class SamplerConfigurer : ITracerProviderConfigurer
{
    public Task<TracerProviderBuilder> ConfigureAsync(TracingOptions options, TracerProviderBuilder builder)
    {
        // A strategy value outside the four handled cases stops configuration with
        // InvalidConfigurationException.
        TracerProviderBuilder tpb = options.Sampler.Strategy switch
        {
            TracingSamplerStrategyOptions.Trace => builder.SetSampler(new TraceIdRatioBasedSampler(0.1)),
            TracingSamplerStrategyOptions.Always => builder.SetSampler<AlwaysOnSampler>(),
            TracingSamplerStrategyOptions.Never => builder.SetSampler<AlwaysOffSampler>(),
            TracingSamplerStrategyOptions.Probability => builder.SetSampler(new TraceIdRatioBasedSampler(options.Sampler.Probability ?? 0.1)),
            _ => throw new InvalidConfigurationException($"Unsupported sampler option {options.Sampler.Strategy}."),
        };

        return Task.FromResult(tpb);
    }
}
internal class ResourceTracingConfigurer : ITracerProviderConfigurer
{
    private readonly IServiceNameResolver m_serviceNameResolver;
    private readonly IRuntimeVersion m_runtimeVersion;
    private readonly IAssemblyProvider m_assemblyProvider;
    /// <summary>
    /// These keys are read from Resource.Attributes as service attributes, and
    /// ConfigureCustomAttributes filters them out so they are not added twice.
    /// </summary>
    private static readonly string[] PredefinedAttributeKeys = new[]
    {
        "service.name",
        "service.namespace",
        "service.instance.id",
        "service.version",
    };

    public ResourceTracingConfigurer(IServiceNameResolver serviceNameResolver, IRuntimeVersion runtimeVersion, IAssemblyProvider assemblyProvider)
    {
        m_serviceNameResolver = serviceNameResolver;
        m_runtimeVersion = runtimeVersion;
        m_assemblyProvider = assemblyProvider;
    }

    public async Task<TracerProviderBuilder> ConfigureAsync(TracingOptions options, TracerProviderBuilder builder)
    {
        var resourceBuilder = ResourceBuilder.CreateDefault();

        resourceBuilder = await ConfigureServiceAttributes(options, resourceBuilder);
        resourceBuilder = ConfigureCustomAttributes(options, resourceBuilder);

        builder = builder.SetResourceBuilder(resourceBuilder);

        return builder;
    }

    private async Task<ResourceBuilder> ConfigureServiceAttributes(TracingOptions options, ResourceBuilder builder)
    {
        // Service name falls back in order: the service.name attribute, the resolver, the entry
        // assembly name, then "unknown_service".
        string serviceName = ExtractServiceName(options) ?? m_serviceNameResolver.ServiceName ?? m_assemblyProvider.GetEntryAssembly()?.GetName().Name ?? "unknown_service";
        // The runtime's system version is awaited only when no service.version attribute is
        // configured.
        string serviceVersion = ExtractServiceVersion(options) ?? await m_runtimeVersion.GetSystemVersion();
        string serviceNamespace = ExtractServiceNamespace(options);
        string serviceInstanceId = ExtractServiceInstanceId(options);

        // Namespace and instance id may be null. With autoGenerateServiceInstanceId set, the
        // library generates an instance id when none is given.
        return builder.AddService(
            serviceName,
            serviceNamespace: serviceNamespace,
            serviceVersion: serviceVersion,
            autoGenerateServiceInstanceId: true,
            serviceInstanceId: serviceInstanceId);
    }

    private static ResourceBuilder ConfigureCustomAttributes(TracingOptions options, ResourceBuilder builder)
    {
        var customAttributes = options.Resource.Attributes.Where(pair => !PredefinedAttributeKeys.Contains(pair.Key));

        return builder.AddAttributes(customAttributes);
    }

    private static string ExtractServiceName(TracingOptions options) => ExtractMetadataBasedAttribute("service.name", options);
    
    private static string ExtractServiceInstanceId(TracingOptions options) => ExtractMetadataBasedAttribute("service.instance.id", options);
    
    private static string ExtractServiceNamespace(TracingOptions options) => ExtractMetadataBasedAttribute("service.namespace", options);
    
    private static string ExtractServiceVersion(TracingOptions options) => ExtractMetadataBasedAttribute("service.version", options);

    /// <summary>
    /// Returns null when the key is absent, which lets callers fall back. A present value that is
    /// not a string fails configuration, for example a numeric service.version.
    /// </summary>
    private static string ExtractMetadataBasedAttribute(string metadata, TracingOptions options)
    {
        if (!options.Resource.Attributes.TryGetValue(metadata, out object value))
        {
            return null;
        }

        if (value is not string s)
        {
            throw new InvalidConfigurationException("Present attribute " + metadata + " but it is not a string");
        }

        return s;
    }
}
internal class ConsoleExporterConfigurer : ITracerProviderConfigurer
{
    public Task<TracerProviderBuilder> ConfigureAsync(TracingOptions options, TracerProviderBuilder builder)
    {
        if (!options.Exporters.Enabled.Contains(TracingExportersTypes.Console))
        {
            return Task.FromResult(builder);
        }

        builder = builder.AddConsoleExporter();

        return Task.FromResult(builder);
    }
}
internal class OtlpExporterConfigurer : ITracerProviderConfigurer
{
    public Task<TracerProviderBuilder> ConfigureAsync(TracingOptions options, TracerProviderBuilder builder)
    {
        if (!options.Exporters.Enabled.Contains(TracingExportersTypes.Otlp))
        {
            return Task.FromResult(builder);
        }

        // Checked before anything is added, so a blank endpoint fails configuration.
        if (string.IsNullOrWhiteSpace(options.Exporters.Otlp.Endpoint))
        {
            throw new InvalidConfigurationException("Endpoint is mandatory when using OTLP exporter");
        }

        var otlpProtocol = ResolveOtlpExporterProtocol(options.Exporters.Otlp.Protocol);

        // Runs before AddOtlpExporter so the switch is already set when the exporter creates its
        // HTTP client.
        EnableGrpcInsecureModeWhenNeeded(otlpProtocol, options);

        builder = builder.AddOtlpExporter(o =>
        {
            o.Endpoint = new Uri(options.Exporters.Otlp.Endpoint);
            o.Protocol = otlpProtocol;
        });

        return Task.FromResult(builder);
    }

    private static void EnableGrpcInsecureModeWhenNeeded(OtlpExportProtocol otlpProtocol, TracingOptions options)
    {
        const string Http = "http://";

        if (otlpProtocol != OtlpExportProtocol.Grpc || !options.Exporters.Otlp.Endpoint.StartsWith(Http))
        {
            return;
        }

        // Process-wide switch that lets HttpClient use HTTP/2 without TLS, which gRPC needs over
        // plain http. It affects every HttpClient in the process.
        AppContext.SetSwitch("System.Net.Http.SocketsHttpHandler.Http2UnencryptedSupport", true);
    }
    private static OtlpExportProtocol ResolveOtlpExporterProtocol(TracingOtlpExporterProtocols? protocol)
    {
        // An unset protocol defaults to gRPC. Values other than gRPC and HttpProtobuf raise
        // InvalidConfigurationException.
        return protocol switch
        {
            null or TracingOtlpExporterProtocols.Grpc => OtlpExportProtocol.Grpc,
            TracingOtlpExporterProtocols.HttpProtobuf => OtlpExportProtocol.HttpProtobuf,
            _ => throw new InvalidConfigurationException($"Unsupported OTLP protocol {protocol}."),
        };
    }
}
