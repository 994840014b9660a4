/*
 * A startup step that registers remote service addresses from configuration. It loads a config
 * file, matches each "webservices" entry to the "HttpServices" entry named by its HttpService
 * field, and stores the resolved URL under the service name in the shared ServiceRegistry. After
 * that it repeats the same work for every file listed under "IncludeConfigFiles". Names already
 * registered are skipped, so the first file to register a name wins, and a parent file wins over
 * the files it includes.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using BELLAREN.AppCommon;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Logging;
using ILogger = BELLAREN.Infrastructure.Logging.ILogger;

class StartupModule : StartupModuleBase
{
    public override string Name => "服务器地址注册";
    public override System.Threading.Tasks.Task InitializeAsync(ISetupRoot setupRoot)
    {
        SetupServiceAddress(setupRoot.ConfigPath);

        return System.Threading.Tasks.Task.CompletedTask;
    }
    static ILogger _Logger = LogManager.Get("BELLAREN.Infrastructure");
    void SetupServiceAddress(string configFile)
    {
        _Logger.Trace("载入配置服务器地址注册 configFile:{configFile}", configFile);

        IConfigurationRoot configRoot = BellarenConfigurationBuilder.Build(configFile);

        List<ServiceConfiguration> services = configRoot.GetSection(key: "webservices").Get<List<ServiceConfiguration>>();

        List<HttpServiceConfiguration> HttpServices = configRoot.GetSection(key: "HttpServices").Get<List<HttpServiceConfiguration>>();

        string[] configFiles = configRoot.GetSection(key: "IncludeConfigFiles").Get<String[]>();

        // Registration needs both lists to be non-empty; if either is missing, no service is
        // registered from this file, but included files are still processed below.
        if (services != null && services?.Count > 0 && HttpServices != null && HttpServices.Count > 0)
        {
            foreach (ServiceConfiguration service in services)
            {
                string key = service.Name;

                // A name already present, compared ignoring case, keeps its earlier address and is
                // not overwritten.
                if (!ServiceRegistry.Instance.ServiceAddress.ContainsKey(key))
                {
                    string @namespace = service.HttpService;
                    // The server is matched by name ignoring case, so HttpService "api" finds an
                    // HttpServices entry named "API".
                    HttpServiceConfiguration httpService = HttpServices.Find(x => @namespace.Equals(x.Name, StringComparison.OrdinalIgnoreCase));
                    if (httpService != null)
                    {
                        if (!string.IsNullOrEmpty(httpService.HttpUrl))
                        {
                            // 解析值中的嵌套引用
                            var resolvedValue = ConfigFileHelper.ResolveBellarenSettingValue(httpService.HttpUrl);

                            // The stored value is the resolved URL, not the raw configuration
                            // text.
                            ServiceRegistry.Instance.ServiceAddress.Add(key, resolvedValue);
                        }
                        else
                        {
                            // An empty server URL aborts startup with an exception rather than
                            // skipping the service.
                            throw new System.Exception($"注册远程访问 {@namespace} 服务器地址失败，没有找到 {@namespace} 该服务器地址");
                        }
                    }
                    else
                    {
                        throw new System.Exception($"注册远程访问 {@namespace} 服务器地址失败，没有找到 {@namespace} 该服务器，请配置好 HttpServices 节点，并指定服务器ID，此服务器ID与 web服务器ID 相同，也为 {key} 配置项。");
                    }
                }
            }
        }

        if (configFiles != null && configFiles?.Length > 0)
        {
            foreach (var item in configFiles)
            {
                // Each included file goes through the same steps, including its own includes.
                SetupServiceAddress(item);
            }
        }
    }

}
