/*
 * ASP.NET Core middleware that serves Swagger UI files, the Swagger.json document and a changelog
 * page straight from disk, and passes every other request to the next middleware. The files are
 * found under the application base directory: index.html and other UI assets in its web folder,
 * and Swagger.json and changelog.html directly in it. The request path is lowercased and compared
 * with fixed routes. A matching file's contents are written to the response as text; when the file
 * is missing, the request falls through to the next component, just as unmatched paths do.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using BELLAREN.Infrastructure.Logging;

namespace BELLAREN.Infrastructure.Swagger
{

    public class SwaggerMiddleware
    {

        /// <summary>
        /// One static logger, created on first use of the class, is shared by every middleware
        /// instance.
        /// </summary>
        private static ILogger Log = LogManager.Get("SwaggerHostModule");

        public SwaggerMiddleware(RequestDelegate next)
        {
            Log.Info("Start SwaggerHostModule");
            _next = next ?? throw new ArgumentNullException(nameof(next));
        }

        private RequestDelegate _next;

        /// <summary>
        /// BaseDirectory normally ends with a separator, so GetDirectoryName returns that directory
        /// itself; for example, "C:\app\" becomes "C:\app", not its parent.
        /// </summary>
        private static string CurrentDirectory
        { get { return Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory); } }

        private static string IndexPath
        { get { return Path.Combine(WebPath, "index.html"); } }

        private static string SwaggerJson
        { get { return Path.Combine(CurrentDirectory, "Swagger.json"); } }

        private static string WebPath
        { get { return Path.Combine(CurrentDirectory, "web"); } }
        private static string ChangelogPath
        { get { return Path.Combine(CurrentDirectory, "changelog.html"); } }

        /// <summary>
        /// Removes every slash and backslash, which flattens the path: "/swagger/ui.css" becomes
        /// "swaggerui.css".
        /// </summary>
        public static string GetPath(HttpContext context)
        {
            return context.Request.Path.Value.Replace("/", string.Empty).Replace("\\", string.Empty);
        }

        public async Task Invoke(HttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // Lowercasing makes the route comparisons case-insensitive, and the file name built
            // from the path below is lowercase as well.
            var path = context.Request.Path.Value.ToLower();
            Log.Trace("{path} {CurrentDirectory} {WebPath} {IndexPath} {SwaggerJson}", path, CurrentDirectory, WebPath, IndexPath, SwaggerJson);
            if (string.IsNullOrEmpty(WebPath))
            {
                await _next.Invoke(context);
                return;
            }
            // The same flattening is applied here, so "/swagger/app.js" looks for "swaggerapp.js"
            // inside WebPath. A file in the web folder is reached only if its name is the whole
            // request path with the separators removed.
            var fileName = Path.Combine(WebPath, path.Replace("/", string.Empty).Replace("\\", string.Empty));

            if (path?.StartsWith("/swagger") == true)
            {
                var indexExists = File.Exists(IndexPath);
                var swaggerExists = File.Exists(SwaggerJson);
                Log.Info($"Invoke Swagger Path {path} {indexExists} {swaggerExists}");
                // Both "/swagger" and "/swagger/" serve the UI page. "/swagger.json" also starts
                // with "/swagger", so it is handled in this branch rather than in a separate one.
                if ((path == "/swagger/" || path == "/swagger") && indexExists)
                {
                    Log.Info("Invoke WriteAsync Path " + IndexPath);
                    await context.Response.WriteAsync(File.ReadAllText(IndexPath));
                }
                else if (path == "/swagger.json" && swaggerExists)
                {
                    Log.Info("Invoke WriteAsync Path " + SwaggerJson);
                    await context.Response.WriteAsync(File.ReadAllText(SwaggerJson));
                }
                else if (File.Exists(fileName))
                {
                    Log.Info("Invoke WriteAsync Path " + fileName);
                    await context.Response.WriteAsync(File.ReadAllText(fileName));
                }
                else
                {
                    // A "/swagger" path with no matching file falls through, so later middleware
                    // can still answer it.
                    await _next.Invoke(context);
                }
            }
            else if (path?.Contains("changelog") == true)
            {
                // Any path that contains "changelog" enters this branch, but only "/changelog" and
                // "/changelog/" are served. Others, such as "/api/changelog", go to the next
                // middleware.
                var appExists = File.Exists(ChangelogPath);
                Log.Info($"Invoke Swagger Path {path} {appExists}");
                if ((path == "/changelog/" || path == "/changelog") && appExists)
                {
                    Log.Info("Invoke WriteAsync Path " + ChangelogPath);
                    await context.Response.WriteAsync(File.ReadAllText(ChangelogPath));
                }
                else
                {
                    await _next.Invoke(context);
                }
            }
            else
            {
                await _next.Invoke(context);
            }

        }
    }
}
