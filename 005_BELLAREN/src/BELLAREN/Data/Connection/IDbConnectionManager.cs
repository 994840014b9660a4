/*
 * Declares a disposable manager that, for a container key, asynchronously supplies a DbConnection
 * and its DbConnectionConfiguration.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using BELLAREN.Data.Core;

namespace BELLAREN.Data.Connection;

public interface IDbConnectionManager : IDisposable
{
    Task<DbConnection> GetConnection(string containerKey);

    Task<DbConnectionConfiguration> GetConnectionConfiguration(string containerKey);
}
