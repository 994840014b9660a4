using System.Diagnostics;
using System.Threading.Tasks;
using System.Transactions;
using BELLAREN.Infrastructure.Tracing;
using Xunit;

namespace Library.Tests
{
    /// <summary>
    /// Rules of the BELLAREN core (004/005) that the jobs rest on: span parents and the commit of a
    /// database transaction.
    /// </summary>
    public class CoreRulesTests
    {
        [Fact]
        public void SpanGivenAParentJoinsItsTrace()
        {
            using var source = new ActivitySource("Library.Tests.Spans");
            using var listener = new ActivityListener
            {
                ShouldListenTo = s => s.Name == source.Name,
                Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllDataAndRecorded,
            };
            ActivitySource.AddActivityListener(listener);
            var tracer = new ActivitySourceTracer(source);

            ISpan parent = tracer.StartRootSpan("parent");
            parent.Dispose();
            using ISpan child = tracer.StartSpan("child", SpanKind.Internal, parent);

            Assert.Equal(parent.Context.TraceId.Id, child.Context.TraceId.Id);
            Assert.Equal(parent.Context.SpanId.Id, child.ParentSpanId?.Id);
        }

        [Fact]
        public async Task TransactionThatFailsToCommitRunsRollbackAndNotAfterCommit()
        {
            bool afterCommit = false, rolledBack = false;
            var transaction = new ScopedDbTransaction(new TransactionCallbacks(), IsolationLevel.ReadCommitted, new TransactionDomainsLog(null));
            transaction.BeforeCommit(() =>
            {
                System.Transactions.Transaction.Current.EnlistVolatile(new RefusingResource(), EnlistmentOptions.None);
                return Task.CompletedTask;
            });
            transaction.AfterCommit(() => { afterCommit = true; return Task.CompletedTask; });
            transaction.Rollback(() => { rolledBack = true; return Task.CompletedTask; });

            await Assert.ThrowsAsync<TransactionAbortedException>(transaction.Commit);

            Assert.True(rolledBack);
            Assert.False(afterCommit);
        }

        /// <summary> A resource that votes against the commit. </summary>
        private class RefusingResource : IEnlistmentNotification
        {
            public void Prepare(PreparingEnlistment enlistment) => enlistment.ForceRollback();
            public void Commit(Enlistment enlistment) => enlistment.Done();
            public void Rollback(Enlistment enlistment) => enlistment.Done();
            public void InDoubt(Enlistment enlistment) => enlistment.Done();
        }
    }
}
