/*
 * Declares two queries, each at an HTTP route, and their handlers. On each call, TestQueryHandler
 * registers TestRegisterClass as a singleton in the root container. It then resolves that class
 * and IJsonDataSerializer twice from the root container and twice from a newly created child
 * scope. Finally it sends TestQuery2 through the command gateway and returns its own input.
 * TestQuery2Handler returns its input unchanged.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;

namespace BellarenTestRole
{
    [HttpCommand("/test-query")]
    public class TestQuery : QueryDtoBase
    {
    }

    [HttpCommand("/test-query2")]
    public class TestQuery2 : QueryDtoBase
    {
    }

    public class TestRegisterClass
    {
        public string Id { get; private set; }
        public TestRegisterClass()
        {
            // The "N" format gives 32 hex digits without hyphens, so comparing the Id of two
            // resolved instances tells whether the container returned one instance or two.
            Id = Guid.NewGuid().ToString("N");
        }
    }

    public class TestQueryHandler : QueryHandler<TestQuery>
    {
        private static ILogger Log = LogManager.Get(nameof(TestQueryHandler));
        private readonly IContainerScope _scope;
        private readonly ICommandGateway _commandGateway;
        private readonly IContainerAccess _containerAccess;

        public TestQueryHandler(IContainerScope scope, ICommandGateway commandGateway, IContainerAccess containerAccess)
        {
            _scope = scope;
            _commandGateway = commandGateway;
            _containerAccess = containerAccess;
        }

        static int counter = 0;

        public override async Task<object> QueryAsync(TestQuery input, Dictionary<string, string>? properties)
        {
            // Configure runs on every query, so the singleton registration is repeated each time
            // this handler is invoked.
            _containerAccess.Container.Configure(c =>
            {
                c.Register<TestRegisterClass>().As<TestRegisterClass>().Singleton();
            });

            _containerAccess.Container.Resolve<TestRegisterClass>();
            _containerAccess.Container.Resolve<TestRegisterClass>();

            _containerAccess.Container.Resolve<IJsonDataSerializer>();
            _containerAccess.Container.Resolve<IJsonDataSerializer>();

            // The resolves below go through this child scope, not the root container used above.
            var scope = _scope.CreateScope();

            scope.Resolve<TestRegisterClass>();
            scope.Resolve<TestRegisterClass>();

            scope.Resolve<IJsonDataSerializer>();
            scope.Resolve<IJsonDataSerializer>();

            // The result of sending TestQuery2 is not used; the handler returns its own input
            // whatever the second query yields.
            await _commandGateway.Send(new TestQuery2() { });

            return input;
        }
    }

    public class TestQuery2Handler : QueryHandler<TestQuery2>
    {
        private static ILogger Log = LogManager.Get(nameof(TestQueryHandler));
        private readonly IContainerScope _scope;

        public TestQuery2Handler(IContainerScope scope)
        {
            _scope = scope;
        }

        static int counter = 0;

        public override async Task<object> QueryAsync(TestQuery2 input, Dictionary<string, string>? properties)
        {
            return input;
        }
    }
}
