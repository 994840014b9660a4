/*
 * Handles the insert command. It gets the test-entity repository and creates a database
 * transaction. Its before-commit callback builds a TestEntity from the input and the clock and
 * adds it to the repository, and then the transaction is committed. The callback and the method
 * each block their thread for ten seconds with Thread.Sleep rather than awaiting.
 */
using BELLAREN.Data.Core;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Transactions;
using BellarenTestRole.NhRepo;

namespace BellarenTestRole
{
    public class InsertTestEntityToDatabaseHandler : CommandHandler<InsertTestEntityToDatabaseCommand>
    {
        private readonly IContainerScope _scope;
        private readonly IClock _clock;
        private readonly IContext _context;
        private readonly ITransactionController _transactionController;
        private readonly IRepositoryProvider<ITestEntityCommandRepository> _testEntityCommandRepositoryProvider;
        private readonly IDbTransactionFactory _dbTransactionFactory;

        public InsertTestEntityToDatabaseHandler(IContainerScope scope, IClock clock, IContext context,
            ITransactionController transactionController,
            IRepositoryProvider<ITestEntityCommandRepository> testEntityCommandRepositoryProvider,
            IDbTransactionFactory dbTransactionFactory)
        {
            _scope = scope;
            _clock = clock;
            _context = context;
            _transactionController = transactionController;
            _testEntityCommandRepositoryProvider = testEntityCommandRepositoryProvider;
            _dbTransactionFactory = dbTransactionFactory;
        }

        /// <summary>
        /// The stored entity gets input.Id as Id (a fresh Guid when none is given) and a fresh Guid
        /// as IdPodmiotWlascicielBiznesowy.
        /// </summary>
        public override async Task<object> InvokeAsync(InsertTestEntityToDatabaseCommand input, Dictionary<string, string>? properties)
        {
            var connectionsOpen = new List<System.Data.Common.DbConnection>();

            for (int i = 0; i < 150; i++)
            {
            }

            {
                // The repository is fetched before the transaction is created, and the callback
                // below captures it.
                var testEntityCommandRepository = await _testEntityCommandRepositoryProvider.Get();
                // BeforeCommit registers the callback and returns an object on which Commit is
                // chained, so the Add runs inside the callback, not directly in this method.
                await _dbTransactionFactory.Create().BeforeCommit(async () =>
                {
                    // A Guid string in default format is 36 characters, which fits the Length(40)
                    // that the mapping sets on IdPodmiotWlascicielBiznesowy.
                    var ent = new TestEntity()
                    {
                        Id = input.Id ?? Guid.NewGuid().ToString(),
                        DataUtworzenia = _clock.Now,
                        IdPodmiotWlascicielBiznesowy = Guid.NewGuid().ToString(),
                        Atr1 = input.Atr1
                    };
                    await testEntityCommandRepository.Add(ent);

                    Thread.Sleep(10000);
                }).Commit();
            }


            // This sleep runs after Commit has returned, on the calling thread.
            Thread.Sleep(10000);
            return null;
        }


        /// <summary>
        /// Adds nothing to the base commit step and only delegates to it.
        /// </summary>
        public override Task<object> CommitAsync(InsertTestEntityToDatabaseCommand input, Dictionary<string, string>? properties)
        {
            return base.CommitAsync(input, properties);
        }
    }
}
