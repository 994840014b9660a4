/*
 * Base class for command handlers that gives subclasses lazy access to services resolved from the
 * handler's Scope: command gateway, command context, clock, service configuration, HTTP client
 * factory and memory cache. Each accessor resolves its service on first read. If Scope is null or
 * the service cannot be resolved, it throws NoNullAllowedException naming the missing interface.
 * Every property except MemCache stores the resolved instance in its backing field and reuses it.
 * MemCache resolves through Scope on each read.
 */
using System.Data;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Http;
using seal.QSealRole.Cache;

namespace seal.QSealRole.Abstracts;


/// <summary>
/// Subclasses must run with a Scope in place before reading any of these properties, or the first
/// read throws.
/// </summary>
public abstract class BaseHandler<T> : CommandHandler<T> where T : ICommandDto
{
    /// <summary>
    /// Filled by the first CommandGateway read through ??=, and never reset afterwards.
    /// </summary>
    private ICommandGateway _commandGateway;

    // ----------------------------------------------------------------------
    protected ICommandGateway CommandGateway => _commandGateway ??=
        Scope?.Resolve<ICommandGateway>() ?? throw new NoNullAllowedException(nameof(ICommandGateway));
    //----------------------------------------------------------------------
    
    private ICommandContext _commandContext;
    // ----------------------------------------------------------------------
    protected ICommandContext CommandContext => _commandContext ??=
        Scope?.Resolve<ICommandContext>() ?? throw new NoNullAllowedException(nameof(ICommandContext));
    //----------------------------------------------------------------------
    
    
    private IClock _clock;
    //----------------------------------------------------------------------
    protected IClock Clock => _clock ??= 
        Scope?.Resolve<IClock>() ?? throw new NoNullAllowedException(nameof(IClock));
    //----------------------------------------------------------------------
    
    // ----------------------------------------------------------------------
    protected DateTime Now => _now ??= Clock.Now;
    /// <summary>
    /// Set on the first read of Now. Later reads in the same handler instance return that same
    /// moment and do not query Clock again.
    /// </summary>
    private DateTime? _now;
    //----------------------------------------------------------------------
    
    
    private IServiceConfiguration _serviceConfiguration;
    //----------------------------------------------------------------------
    protected IServiceConfiguration ServiceConfiguration => _serviceConfiguration ??= 
        Scope?.Resolve<IServiceConfiguration>() ?? throw new NoNullAllowedException(nameof(IServiceConfiguration));
    //----------------------------------------------------------------------
    
    
    private IHttpClientFactory _httpClientFactory;
    //----------------------------------------------------------------------
    protected IHttpClientFactory HttpClientFactory => _httpClientFactory ??= 
        Scope?.Resolve<IHttpClientFactory>() ?? throw new NoNullAllowedException(nameof(IHttpClientFactory));
    //----------------------------------------------------------------------
    
    
    private IMemCache _cache;
    //----------------------------------------------------------------------
    protected IMemCache MemCache => _cache ?? 
        Scope?.Resolve<IMemCache>() ?? throw new NoNullAllowedException(nameof(IMemCache));
    //----------------------------------------------------------------------
}
