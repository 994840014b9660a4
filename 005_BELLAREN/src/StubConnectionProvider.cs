/*
 * Supplies NHibernate with a single static placeholder connection that every provider instance
 * shares and that is handed out without being opened.
 */
using NHibernate.Connection;
using System;
using System.Data;
using System.Data.Common;

internal class StubConnectionProvider : DriverConnectionProvider
{
    static StubDbConnection connection = new StubDbConnection();

    public override DbConnection GetConnection() => connection;

    class StubDbConnection : DbConnection
    {
        public override string ConnectionString { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public override string Database => throw new NotImplementedException();
        public override string DataSource => throw new NotImplementedException();
        public override string ServerVersion => throw new NotImplementedException();
        public override ConnectionState State => throw new NotImplementedException();

        public override void ChangeDatabase(string databaseName) => throw new NotImplementedException();
        /// <summary>
        /// Close is the only member that succeeds, and it does nothing; every other member throws
        /// NotImplementedException, so opening the connection, reading its properties, creating a
        /// command or beginning a transaction fails.
        /// </summary>
        public override void Close() { }
        public override void Open() => throw new NotImplementedException();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotImplementedException();
        protected override DbCommand CreateDbCommand() => throw new NotImplementedException();
    }
}
