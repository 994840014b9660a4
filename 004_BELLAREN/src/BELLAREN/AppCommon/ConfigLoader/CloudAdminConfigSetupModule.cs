/*
 * Fetches a configuration archive from a remote admin service at startup and unpacks it into the
 * current working directory. RegisterAsync runs one fixed sequence: remove any archive already at
 * the target path, POST the process's environment variables and command-line arguments as JSON,
 * stream the reply into the archive file, extract it with overwrite, then delete the archive. The
 * service address is read from an environment variable first and falls back to the -c command-line
 * argument.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Files;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace BELLAREN.AppCommon.ConfigLoader
{
    public class CloudAdminConfigSetupModule : StartupModuleBase
    {
        private static readonly ILogger logger = LogManager.Get(nameof(CloudAdminConfigSetupModule));

        private readonly IFile file;

        private readonly ICompression compression;

        private readonly ISystemEnvironment environment;

        private readonly IHttpClientFactory httpHlientFactory;

        public override string Name => nameof(CloudAdminConfigSetupModule);

        [ExcludeFromCodeCoverage]
        public CloudAdminConfigSetupModule() :
            this(FileSystem.Instance, ZipCompression.Instance, HttpClientFactoryProvider.Factory, new SystemEnvironment())
        {
        }

        /// <summary>
        /// Lets file, compression, HTTP and environment access be supplied, for example as test
        /// doubles; the public constructor passes the shared default instances.
        /// </summary>
        internal CloudAdminConfigSetupModule(IFile file, ICompression compression, IHttpClientFactory httpHlientFactory, ISystemEnvironment system)
        {
            this.file = file;
            this.compression = compression;
            this.httpHlientFactory = httpHlientFactory;
            this.environment = system;
        }

        public async override Task RegisterAsync(ISetupRoot root)
        {
            await SetupConfigurationPackageAsync();
        }

        private async Task SetupConfigurationPackageAsync()
        {
            var filePath = Path.Combine(Directory.GetCurrentDirectory(), "iceconfig.zip");

            logger.Trace("Plik konfiguracyjny '{0}'", filePath);

            // Clears any archive left at this path so the download is written to a fresh file.
            DeleteConfigurationFile(filePath);

            await DownloadConfigurationDataAsync(filePath);

            UnzipConfigurationData(filePath);

            // Runs only if extraction succeeded, so a failed extract leaves the archive on disk.
            DeleteConfigurationFile(filePath);
        }

        /// <summary>
        /// Null-coalescing means the -c argument is used only when the environment variable is
        /// null, not when it is empty.
        /// </summary>
        private string CloudAdminUrl => CloudAdminUrlEnv ?? CloudAdminUrlArg;

        string CloudAdminUrlEnv => this.environment.GetEnvironmentVariable(BellarenEnviromentVariableOptions.CloudAdminUrl);

        /// <summary>
        /// Yields null when no -c argument was given.
        /// </summary>
        static string CloudAdminUrlArg => ConfigFileHelper.CommandLineArgs.Get("-c")?.GetValue();

        /// <summary>
        /// Flattens all three environment scopes and the arguments into one map. Keys are prefixed
        /// per scope, so a variable named PATH at Machine level becomes ENV_MACHINE_PATH and cannot
        /// clash with the same name at Process or User level. Add throws if a key repeats.
        /// </summary>
        private IDictionary<string, string> GetSetupConfigurationData()
        {
            var data = new Dictionary<string, string>();

            logger.Trace("Pobieranie danych konfiguracjÄ™");

            foreach (var key in new EnvironmentVarTarget[] { EnvironmentVarTarget.Process, EnvironmentVarTarget.Machine, EnvironmentVarTarget.User })
            {
                foreach (System.Collections.DictionaryEntry environmentVarable in this.environment.GetEnvironmentVariables(key))
                {
                    var dkey = string.Format("ENV_{0}_{1}", key.ToString().ToUpper(), environmentVarable.Key);
                    data.Add(dkey, environmentVarable.Value.ToString());
                }
            }

            var args = this.environment.GetCommandLineArgs();

            for (var i = 0; i < args.Length; i++)
            {
                // Indexes follow the returned array as is, so ARG_0 holds its first element.
                data.Add($"ARG_{i}", args[i]);
            }

            logger.Trace("Konfiguracja ma {0} wpisÃ³w", data.Count);

            return data;
        }

        private void UnzipConfigurationData(string filePath)
        {
            compression.ImprovedExtractToDirectory(filePath, Directory.GetCurrentDirectory(), Overwrite.Always);
        }

        private async Task DownloadConfigurationDataAsync(string filePath)
        {
            // Checked before any data is gathered or any connection is made.
            if (string.IsNullOrWhiteSpace(CloudAdminUrl))
                throw new InvalidConfigurationException($"CloudAdminUrl value not provided! Set strartup arg in application startup command (-c) eg: -c PLEASE-INDIRECT-ME-TO-MY-CLOUD-ADMIN");

            logger.Trace("Pobieranie danych konfiguracjÄ™");

            // The request body is one flat JSON object of string keys and string values.
            var postParam = JsonSerializer.Serialize(GetSetupConfigurationData());

            //Prepare the http post
            
            var plikUrl = UrlCombine.Combine(CloudAdminUrl, "/api/plik");

            logger.Trace("PrÃ³ba poÅ‚Ä…czeniem do {0}", plikUrl);

            var http = new HttpClientRequest()
            {
                ContentType = "application/json", ContentValue = postParam
            };

            //Prepare the connection
         
            logger.Trace("ÅÄ…czenie siÄ™ z '{0}'", CloudAdminUrl);

            // The client is disposed when the method returns, after the response has been copied.
            using var httpClient = httpHlientFactory.Get();
            
            var response = await httpClient.SendAndReceiveStream(plikUrl, http);

            logger.Trace("Tworzę plik '{0}'", filePath);

            await using (var fileStream = file.Create(filePath))
            await using (var contentStream = response.ContentValue)
            {
                logger.Trace("Kopiowanie odpowiedzi do pliku '{0}'", filePath);

                // When the response has no content stream, the created file is left empty.
                if(contentStream != null)
                    await contentStream.CopyToAsync(fileStream);
            }
        }

        /// <summary>
        /// Does nothing when no file exists at the path.
        /// </summary>
        private void DeleteConfigurationFile(string filePath)
        {
            //Now delete the config zip file if exists
            if (file.Exists(filePath))
            {
                logger.Trace("Usuwam plik konfiguracyjny '{0}'", filePath);
                file.Delete(filePath);
            }
        }
    }
}
