/*
 * Holds one lazily created, process-wide map from service name to address; startup registration
 * writes to it and discovery reads from it.
 */
using System;
using System.Collections.Generic;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Logging;

internal class ServiceRegistry
{
    private static ServiceRegistry _current;
    public static ServiceRegistry Instance
    {
        get
        {
            // The lock makes concurrent first reads of Instance create only one registry.
            lock (_locker)
            {
                if (_current == null)
                {
                    _current = new ServiceRegistry();

                }
                return _current;
            }
        }
    }
    private static readonly object _locker = new object();

    /// <summary>
    /// Names compare case-insensitively, so "Orders" and "orders" are one entry.
    /// </summary>
    internal Dictionary<string, string> ServiceAddress = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    static ILogger _Logger = LogManager.Get("BELLAREN.Infrastructure");

}
