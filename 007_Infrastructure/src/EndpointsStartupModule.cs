/*
 * Registers the HTTP command pipeline's services and maps the endpoints: a GET "/" that writes
 * "200 - OK", and one POST endpoint for each route that IRouteSource returns. Each POST first runs
 * the request filter's BeforeExecute, then has the dispatcher handle the route's command type,
 * then runs AfterExecute. If handling throws, the exception is recorded on the current trace span
 * and rethrown, so AfterExecute does not run.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.AspNetCore;
using BELLAREN.Infrastructure.AspNetCore.Dispatcher;
using BELLAREN.Infrastructure.IoC;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using BELLAREN.Infrastructure.Tracing;
using System;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Commands.Dto;

/// <summary>
///     Endpoints mapping
/// </summary>
internal class EndpointsStartupModule : StartupModuleBase, IApplicationBuilderModule
{
	private static readonly ITracer tracer    = TraceManager.Get<EndpointsStartupModule>();
	private static          ILogger logger    = LogManager.Get("EndpointsStartupModule");

	/// <inheritdoc />
	public override string Name => "EndpointsStartupModule";

	/// <inheritdoc />
	public override int? Order => 200;

	/// <inheritdoc />
	public void ConfigureAspNetApp(IApplicationBuilder app)
		=> app.UseEndpoints(router =>
		{
			this.MapDefaultRoute(router);
			this.MapRoute(app, router);
		});

	public override void Configure(IRegistrationBuilder x)
	{
		RegisterRequestFilters(x);
		RegisterCommandReaders(x);
		RegisterCommandResponseFactory(x);
	}

	private static void RegisterRequestFilters(IRegistrationBuilder x)
	{
		x.Register<FilterPipeline>().As<IRequestFilter>();
		x.Register<RequestBodySizeLimitFilter>().As<IResponseFilter>();
	}

	private static void RegisterCommandReaders(IRegistrationBuilder x)
	{
		x.Register<HttpCommandBuilder>().As<ICommandReader>();
		x.Register<MimeFormatterRegistry>().As<INegotiatorFinder>();
		x.Register<JsonBodyFormatter>().As<IBodyReader>();
		x.Register<FormUrlEncodedFormatter>().As<IBodyReader>();
		x.Register<FormFieldBinder>().As<IBodyReader>();
		x.Register<CommandFileReader>().As<ICommandFileReader>();
	}

	private static void RegisterCommandResponseFactory(IRegistrationBuilder x)
	{
		x.Register<HttpResponseWriter>().As<IRequestInvoker>();
		x.Register<ResultTypeWriterSelector>().As<IResultFactory>();
		x.Register<DispatchingResultWriter>().As<IObjectResultWriter>();
		x.Register<FileResultWriter>().As<IResultWriter>();
		x.Register<FileStreamResultWriter>().As<IResultWriter>();
		x.Register<MediaTypeWriterSelector>().As<IFormatResolver>();
		// One registration exposes JsonMediaTypeWriter as both IMimeWriter and IDeserializer.
		x.Register<JsonMediaTypeWriter>().As<IMimeWriter>().As<IDeserializer>();
	}

	private void MapDefaultRoute(IEndpointRouteBuilder x)
	{
		logger.Debug("Map default route");
		// StatusCodes.Status200OK is the int 200, so the body text is "200 - OK".
		x.MapGet("/", c => c.Response.WriteAsync($"{StatusCodes.Status200OK} - OK"));
	}

	private void MapRoute(IApplicationBuilder x, IEndpointRouteBuilder endpoints)
	{
		// These services are resolved once, when the endpoints are built, and every endpoint
		// delegate captures them, so all requests share them; GetService returns null for an
		// unregistered service.
		var dispatcher = x.ApplicationServices.GetService<IHttpContextCommandDispatcher>();

		var pathMapper  = x.ApplicationServices.GetService<IRouteSource>();
		var interceptor = x.ApplicationServices.GetService<IRequestFilter>();
		var mapRoutes   = pathMapper.GetHandlers();

		logger.Debug("MapRoutes length {MapRoutesLength}", mapRoutes.Count);
		
		if (mapRoutes.Count > 0)
		{
			foreach (var mapRoute in mapRoutes)
			{
				logger.Debug("MapRoute Route: {MapRouteUrl}, Command: {MapRouteCommandType}", mapRoute.Route, mapRoute.CommandType);

				// mapRoute is the foreach variable, so each delegate captures its own route and
				// command type.
				endpoints.MapPost(mapRoute.Route, async (HttpContext ctx) =>
				{
					// BeforeExecute sits outside the try, so an exception it throws is not
					// recorded on the span.
					interceptor.BeforeExecute(ctx, mapRoute);
					try
					{
						await dispatcher.Handle(ctx, mapRoute.CommandType);
						interceptor.AfterExecute(ctx, mapRoute);
					}
					catch (Exception ex)
					{
						var span = tracer.CurrentSpan;
						span?.RecordException(ex, true);
						// A bare throw keeps the original stack trace and lets ASP.NET Core still
						// see the failure.
						throw;
					}
				});
			}
		}
	}
}
