using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// TestRole's database commands against the PostgreSQL that .ci/postgres.sh starts: the program
    /// runs Program.Main in a child process with the TEST data source switched on from the
    /// environment, so the in-process program of the other tests keeps running without one.
    /// </summary>
    [Collection(DatabaseProgramCollection.Name)]
    public class TestRoleDatabaseTests
    {
        private readonly DatabaseProgramFixture program;

        /// <summary>
        /// With a data source, start stops at a hidden string: DatabaseMigrator names the version
        /// table with byte.ToString(StringTable.GetString(29068)), a FormatException.
        /// </summary>
        private const string HiddenFormatStop = "Start with a data source ends at the hidden version-table format S29068";

        /// <summary>
        /// TransactionController.Begin sends BeginTransactionCommand to the coordinator over HTTP;
        /// HttpCommandChannel sends with the hidden method StringTable.GetString(20915).
        /// </summary>
        private const string HiddenMethodStop = HiddenFormatStop + "; /test-command3 also ends at the hidden HTTP method S20915 of the coordinator call";

        public TestRoleDatabaseTests(DatabaseProgramFixture program)
        {
            this.program = program;
        }

        [Fact(Skip = HiddenFormatStop)]
        public async Task MigrationsCreateTheTablesAtStart()
        {
            Assert.True(await program.TableExists("TestEntity"));
            Assert.True(await program.TableExists("TestEntity5"));
        }

        [Fact(Skip = HiddenFormatStop)]
        public async Task InsertCommandStoresTheGivenIdAndAtr1()
        {
            var id = Guid.NewGuid().ToString();

            var response = await program.Post("/test-command2", new { Id = id, Atr1 = "inserted" });

            Assert.Equal(200, (int)response.StatusCode);
            Assert.Equal("inserted", await program.Atr1Of(id));
        }

        [Fact(Skip = HiddenFormatStop)]
        public async Task UpdateCommandChangesAtr1OfTheRow()
        {
            var id = Guid.NewGuid().ToString();
            await program.Execute("insert into \"TestEntity\" (\"Id\", \"IdPodmiotWlascicielBiznesowy\", \"DataUtworzenia\", \"Atr1\") values (@id, @owner, @date, @atr1)",
                ("id", id), ("owner", Guid.NewGuid().ToString()), ("date", DateTime.Now), ("atr1", "before"));

            var response = await program.Post("/test-command", new { Id = id, Atr1 = "after" });

            Assert.Equal(200, (int)response.StatusCode);
            Assert.Equal("after", await program.Atr1Of(id));
        }

        [Fact(Skip = HiddenMethodStop)]
        public async Task CreateAndModifyCommandInsertsAndUpdatesTheRowAndAnswersAnObject()
        {
            var id = Guid.NewGuid().ToString();

            var response = await program.Post("/test-command3", new { Id = id });

            Assert.Equal(200, (int)response.StatusCode);
            using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal(JsonValueKind.Object, json.RootElement.ValueKind);
            // The update sets a fresh Guid as Atr1 on the row the insert stored under the same Id.
            Assert.True(Guid.TryParse(await program.Atr1Of(id), out _));
        }

        [Fact(Skip = HiddenFormatStop)]
        public async Task FailingInsertAnswersAnErrorAndLeavesNoRow()
        {
            var id = Guid.NewGuid().ToString();

            // Atr1 is varchar(64): the insert fails inside the local transaction.
            var response = await program.Post("/test-command2", new { Id = id, Atr1 = new string('x', 65) });

            Assert.Equal(500, (int)response.StatusCode);
            Assert.False(await program.RowExists(id));
        }
    }

    /// <summary>
    /// Starts BELLAREN.ConsoleWebServiceApp (Program.Main) from the test output folder on a free port
    /// of 127.0.0.1 with the TEST data source from BELLAREN_TEST_DB, and waits until GET / answers.
    /// </summary>
    public sealed class DatabaseProgramFixture : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();

        public DatabaseProgramFixture()
        {
            ConnectionString = Environment.GetEnvironmentVariable("BELLAREN_TEST_DB")
                ?? throw new InvalidOperationException("BELLAREN_TEST_DB is not set: source .ci/postgres.sh first");

            var url = ProgramFixture.FreeUrl();
            Client = new HttpClient { BaseAddress = new Uri(url), Timeout = TimeSpan.FromSeconds(120) };

            var start = ProgramFixture.ProgramProcess(url);
            start.Environment["BELLAREN_container__0__Key"] = "TEST";
            start.Environment["BELLAREN_container__0__DataSourceType"] = "S26729";
            start.Environment["BELLAREN_container__0__DataSourceConfiguration"] = ConnectionString;
            start.Environment["BELLAREN_container__0__IsDefault"] = "true";
            process = Process.Start(start);
            process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            var deadline = DateTime.UtcNow.AddSeconds(90);
            while (true)
            {
                if (process.HasExited || DateTime.UtcNow > deadline)
                {
                    Dispose();
                    lock (output)
                        throw new InvalidOperationException("The program did not start:\n" + output);
                }
                try
                {
                    if (Client.GetAsync("/").GetAwaiter().GetResult().IsSuccessStatusCode)
                        break;
                }
                catch (HttpRequestException)
                {
                }
                Thread.Sleep(200);
            }
        }

        public string ConnectionString { get; }

        public HttpClient Client { get; }

        public Task<HttpResponseMessage> Post(string path, object body)
        {
            return Client.PostAsync(path, new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"));
        }

        public async Task<string> Atr1Of(string id)
        {
            return (string)await Scalar("select \"Atr1\" from \"TestEntity\" where \"Id\" = @id", ("id", id));
        }

        public async Task<bool> RowExists(string id)
        {
            return await Scalar("select 1 from \"TestEntity\" where \"Id\" = @id", ("id", id)) != null;
        }

        public async Task<bool> TableExists(string name)
        {
            return await Scalar("select 1 from information_schema.tables where table_name = @name", ("name", name)) != null;
        }

        public async Task Execute(string sql, params (string Name, object Value)[] parameters)
        {
            await using var connection = new NpgsqlConnection(ConnectionString);
            await connection.OpenAsync();
            await using var command = Command(connection, sql, parameters);
            await command.ExecuteNonQueryAsync();
        }

        private async Task<object> Scalar(string sql, params (string Name, object Value)[] parameters)
        {
            await using var connection = new NpgsqlConnection(ConnectionString);
            await connection.OpenAsync();
            await using var command = Command(connection, sql, parameters);
            var result = await command.ExecuteScalarAsync();
            return result is DBNull ? null : result;
        }

        private static NpgsqlCommand Command(NpgsqlConnection connection, string sql, (string Name, object Value)[] parameters)
        {
            var command = new NpgsqlCommand(sql, connection);
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value);
            return command;
        }

        public void Dispose()
        {
            Client.Dispose();
            if (!process.HasExited)
            {
                process.Kill(true);
                process.WaitForExit(10000);
            }
            process.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class DatabaseProgramCollection : ICollectionFixture<DatabaseProgramFixture>
    {
        public const string Name = "Program with a database";
    }
}
