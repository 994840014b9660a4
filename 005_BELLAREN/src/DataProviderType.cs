using BELLAREN.Data.Core;

/// <summary>
/// Data source types (the DataSourceType of a configured data source) the connections and
/// NHibernate builders answer to; the four the migrator knows are the ones it compares with.
/// </summary>
internal static class DataProviderType
{
    public static readonly string SQLITE = StringTable.GetString(26665);
    public static readonly string MSSQL = StringTable.GetString(26739);
    public static readonly string POSTGRES = StringTable.GetString(26729);
    public static readonly string ORACLE = StringTable.GetString(29077);
    public static readonly string MySQL_DATA = DataConsts.DataSourceTypes.MY_SQL;
    public static readonly string MySQL_CONNECTOR = DataConsts.DataSourceTypes.MY_SQL2;
}
