using System;
using System.Threading.Tasks;
using EasyNetQ;

internal interface IBusConnector : IDisposable
{
    Task<IAdvancedBus> SetupAndBuild(string connectionString);
}
