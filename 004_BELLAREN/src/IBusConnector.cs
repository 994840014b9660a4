using System;
using System.Threading.Tasks;
using EasyNetQ;

internal interface IBusConnector : IDisposable
{
    Task<IAdvancedBus> CreateConnection(string connectionString);
}
