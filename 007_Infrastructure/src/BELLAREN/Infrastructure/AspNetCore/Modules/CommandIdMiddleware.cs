/*
 * Adds a "CID" request header to each request that lacks one before passing it to the next
 * middleware, so later code can read a command id for every request.
 */
using BELLAREN.Infrastructure.Logging;
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;

namespace BELLAREN.Infrastructure.AspNetCore.Modules
{
    public class CommandIdMiddleware : StartupModuleBase, IApplicationBuilderModule
    {
        public override string Name => "CommandIdMiddleware";

        public override int? Order => 50;

        public void ConfigureAspNetApp(IApplicationBuilder app)
        {
			app.Use(async (x, next) =>
			{
				if (!x.Request.Headers.ContainsKey("CID"))
				{
					// Format "N" gives 32 hex digits with no dashes; a CID sent by the client is
					// kept as is.
					var cid = Guid.NewGuid().ToString("N");
					log.Debug("setting command id {CommandId}", cid);

					x.Request.Headers["CID"] = cid;
				}

				await next();
			});
        }

        private static ILogger log = LogManager.Get("CommandIdMiddleware");
	}
}
