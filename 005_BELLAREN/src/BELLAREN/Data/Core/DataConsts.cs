/*
 * Shared constants for the data layer: a transaction time limit in seconds, a default name, data
 * source type identifiers and ORM short codes.
 */
namespace BELLAREN.Data.Core
{
    public class DataConsts
    {
        public const int GLOBAL_TRANSACTION_MAX_TIME_IN_SEC = 10;

        /// <summary>
        /// A get-only static property, so unlike the const members its value is not compiled into
        /// calling assemblies.
        /// </summary>
        public static string Default { get; } = "default";

        public static class DataSourceTypes
        {
            public const string SQLITE = "SQLITE";
            public const string MS_SQL_SERVER = "SQLSERVER";
            public const string ORACLE = "ORACLE";
            public const string POSTGRE_SQL = "POSTGRESQL";
            public const string MY_SQL = "MYSQL";
            public const string MY_SQL2 = "MYSQL2";
            public const string REDIS = "REDIS";
        }

        public const string EntityFramework = "EF";
        public const string NHibernate = "NH";
    }
}
