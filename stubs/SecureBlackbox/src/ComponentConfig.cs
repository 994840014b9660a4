// Part of the stand-in for the commercial library SecureBlackbox (not to be had): the Config("Name=Value")
// / Config("Name") settings store of its components, as 003 uses it (Pdfsigner, Xadessigner,
// Certificatevalidator). A setting reads back as set; an unknown one reads as an empty string.
using System;
using System.Collections.Generic;

namespace nsoftware.SecureBlackbox
{
    internal class ComponentConfig
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal string Config(string configurationString)
        {
            int eq = configurationString.IndexOf('=');
            if (eq >= 0)
            {
                _values[configurationString.Substring(0, eq).Trim()] = configurationString.Substring(eq + 1);
                return string.Empty;
            }
            return _values.TryGetValue(configurationString.Trim(), out string value) ? value : string.Empty;
        }
    }
}
