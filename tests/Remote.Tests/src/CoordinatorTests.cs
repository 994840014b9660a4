using System;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;
using static Remote.Tests.RemoteCommandTests;

namespace Remote.Tests
{
    /// <summary>
    /// The coordinator's routes (CoordinatorStartupModule) on the stored transactions of
    /// InMemoryTransactionStore. The logs a commit, rollback or expiry hands to
    /// TransactionLogInvoker go out over HTTP with the hidden method S20915 to the host each log
    /// names (here the peer), and end there.
    /// </summary>
    [Collection(RemoteCollection.Name)]
    public class CoordinatorTests
    {
        private readonly RemoteProgramFixture program;

        public CoordinatorTests(RemoteProgramFixture program)
        {
            this.program = program;
        }

        private Task<System.Net.Http.HttpResponseMessage> Send(string route, object body, string transactionId, params (string, string)[] more)
        {
            var headers = new (string, string)[more.Length + 1];
            headers[0] = ("TID", transactionId);
            more.CopyTo(headers, 1);
            return Post(program, route, body, headers);
        }

        private object CommandLog(string transactionId, string commandId) => new
        {
            Command = new
            {
                TransactionId = transactionId,
                CommandId = commandId,
                TransactionCommandFullType = typeof(object).AssemblyQualifiedName,
                Host = program.Peer.Url
            }
        };

        [Fact]
        public async Task BeginRegisterAndCommitSendTheLogToItsHostAndRemoveTheTransaction()
        {
            var transactionId = Guid.NewGuid().ToString();
            var commandId = Guid.NewGuid().ToString();

            Assert.Equal(200, (int)(await Send("/transactions/transaction/begin", new { Description = "d" }, transactionId, ("TRQ", "q1"))).StatusCode);
            Assert.Equal(200, (int)(await Send("/transactions/transaction-log/register/command", CommandLog(transactionId, commandId), transactionId)).StatusCode);
            Assert.Equal(200, (int)(await Send("/transactions/transaction/commit", new { }, transactionId)).StatusCode);

            // The registered log went to TransactionLogInvoker, which sends it to the log's host.
            var invoke = await program.Peer.WaitFor(r => r.Path == "/transactions/transaction-log/invoke/command" && r.Body.Contains(commandId));
            Assert.Equal("S20915", invoke.Method);

            // Committed transactions leave the store.
            var again = await Send("/transactions/transaction/commit", new { }, transactionId);
            Assert.Equal($"Transaction '{transactionId}' not exists", (await Problem(again)).GetProperty("Title").GetString());
        }

        [Fact]
        public async Task RegisteringIntoAnUnknownTransactionFails()
        {
            var transactionId = Guid.NewGuid().ToString();

            var response = await Send("/transactions/transaction-log/register/command", CommandLog(transactionId, "c"), transactionId);

            Assert.Equal($"Transaction '{transactionId}' not exists", (await Problem(response)).GetProperty("Title").GetString());
        }

        [Fact]
        public async Task RollbackRemovesTheTransaction()
        {
            var transactionId = Guid.NewGuid().ToString();
            await Send("/transactions/transaction/begin", new { }, transactionId, ("TRQ", "q1"));

            Assert.Equal(200, (int)(await Send("/transactions/transaction/rollback", new { }, transactionId)).StatusCode);

            var again = await Send("/transactions/transaction/rollback", new { }, transactionId);
            Assert.Equal("Transaction not exists", (await Problem(again)).GetProperty("Title").GetString());
        }

        [Fact]
        public async Task ExpiryHandsTheLogOfAStaleTransactionToItsHostAndRemovesIt()
        {
            var stale = Guid.NewGuid().ToString();
            var fresh = Guid.NewGuid().ToString();
            var commandId = Guid.NewGuid().ToString();

            // TRT: the transaction's timeout in seconds, after which DefaultTransactionsExpiration
            // sends it ExpireTransactionCommand.
            await Send("/transactions/transaction/begin", new { }, stale, ("TRQ", "q1"), ("TRO", "owner-1"), ("TRT", "1"));
            await Send("/transactions/transaction-log/register/command", CommandLog(stale, commandId), stale);
            await Send("/transactions/transaction/begin", new { }, fresh, ("TRQ", "q1"), ("TRT", "3600"));

            // The expiring scope carries the stale transaction's own context.
            var invoke = await program.Peer.WaitFor(r => r.Path == "/transactions/transaction-log/invoke/command" && r.Body.Contains(commandId));
            Assert.Equal("S20915", invoke.Method);
            Assert.Equal(stale, invoke.Header("TID"));
            Assert.Equal("owner-1", invoke.Header("TRO"));
            Assert.Equal("q1", invoke.Header("TRQ"));

            // Expiry removes the transaction once its log is sent; the fresh one stays.
            await Task.Delay(1000);
            var commit = await Send("/transactions/transaction/commit", new { }, stale);
            Assert.Equal($"Transaction '{stale}' not exists", (await Problem(commit)).GetProperty("Title").GetString());
            Assert.Equal(200, (int)(await Send("/transactions/transaction/rollback", new { }, fresh)).StatusCode);
        }
    }
}
