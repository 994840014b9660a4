using System;
using System.IO;
using Microsoft.Extensions.Configuration;

namespace BELLAREN.Infrastructure.Configuration
{
    /// <summary>
    /// Reads a configuration file of the application folder. A name without an extension gets
    /// ".json"; a missing file gives an empty configuration. Environment variables prefixed BELLAREN_
    /// override its entries (e.g. BELLAREN_pipeSettings__0__Key), as they do for appsettings.json.
    /// </summary>
    public static class BellarenConfigurationBuilder
    {
        public const string JSON_EXTENSION = ".json";

        public static IConfigurationRoot Build(string path)
        {
            var file = path.Replace('\\', Path.DirectorySeparatorChar);
            if (string.IsNullOrEmpty(Path.GetExtension(file)))
            {
                file += JSON_EXTENSION;
            }

            return new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile(file, optional: true, reloadOnChange: false)
                .AddEnvironmentVariables("BELLAREN_")
                .Build();
        }
    }

    /// <summary>
    /// The configuration as the container hands it out.
    /// </summary>
    public interface IBellarenConfigurationBuilder
    {
        IConfigurationRoot Build(string path);

        /// <summary>
        /// The application settings (<see cref="BellarenJson.AppSettingsFullName"/>).
        /// </summary>
        IConfiguration Configuration { get; }
    }

    public static class BellarenConfigurationSettingKeys
    {
        /// <summary>
        /// Section of a module list file that holds <c>BellarenModules</c> and <c>ConfigurationFiles</c>.
        /// </summary>
        public const string CloudModules = "CloudModules";
    }

    public static class BellarenConfiguration
    {
        public const string BACKSLASH = "\\";
    }

    public static class BellarenJson
    {
        public const string AppSettingsFullName = "appsettings.json";
        public const string MappingConfigurationFullName = "containersmapping.json";
    }

    /// <summary>
    /// Values of settings and the command-line arguments of the application.
    /// </summary>
    public static class ConfigFileHelper
    {
        /// <summary>
        /// The arguments given to the application builder (SetArgs).
        /// </summary>
        public static CommandLineArgs CommandLineArgs { get; set; } = new CommandLineArgs(Array.Empty<string>());

        /// <summary>
        /// Expands environment variable references (%NAME%) in a setting value; null stays null.
        /// </summary>
        public static string ResolveBellarenSettingValue(string value)
        {
            return value == null ? null : Environment.ExpandEnvironmentVariables(value);
        }
    }

    /// <summary>
    /// Command-line arguments as "-name value" pairs.
    /// </summary>
    public class CommandLineArgs
    {
        private readonly string[] args;

        public CommandLineArgs(string[] args)
        {
            this.args = args ?? Array.Empty<string>();
        }

        /// <summary>
        /// The argument <paramref name="name"/>, or null when it was not given.
        /// </summary>
        public CommandLineArg Get(string name)
        {
            for (int i = 0; i < this.args.Length; i++)
            {
                if (string.Equals(this.args[i], name, StringComparison.OrdinalIgnoreCase))
                {
                    return new CommandLineArg(name, i + 1 < this.args.Length ? this.args[i + 1] : null);
                }
            }

            return null;
        }
    }

    public class CommandLineArg
    {
        private readonly string value;

        public CommandLineArg(string name, string value)
        {
            Name = name;
            this.value = value;
        }

        public string Name { get; }

        public string GetValue() => this.value;
    }
}
