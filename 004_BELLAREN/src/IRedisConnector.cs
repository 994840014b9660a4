using System.Threading.Tasks;
using StackExchange.Redis;

internal interface IRedisConnector
{
    Task<IConnectionMultiplexer> CreateConnectionAsync(string connectionString);
}
