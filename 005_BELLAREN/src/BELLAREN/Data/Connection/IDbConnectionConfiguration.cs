/*
 * Describes a database connection by its DbConnection type and a data source type name.
 */
using System;

namespace BELLAREN.Data.Connection;

public interface IDbConnectionConfiguration
{
    Type DbConnectionType { get; }

    string DataSourceType { get; }
}
