/// <summary>
/// The tracer-provider configurer that TracingModule runs: the composite of all registered
/// ITracerProviderConfigurer steps.
/// </summary>
internal interface ConfigurerBase : ITracerProviderConfigurer
{
}
