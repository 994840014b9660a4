/// <summary>
/// NHibernate driver over Microsoft.Data.Sqlite (NHibernate itself ships one only for
/// System.Data.SQLite).
/// </summary>
internal class SqliteDriver : NHibernate.Driver.ReflectionBasedDriver
{
    public SqliteDriver()
        : base("Microsoft.Data.Sqlite", "Microsoft.Data.Sqlite", "Microsoft.Data.Sqlite.SqliteConnection", "Microsoft.Data.Sqlite.SqliteCommand")
    {
    }

    public override bool UseNamedPrefixInSql => true;

    public override bool UseNamedPrefixInParameter => true;

    public override string NamedPrefix => "@";

    public override bool SupportsMultipleOpenReaders => false;
}
