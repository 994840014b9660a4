using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.OpenApi;

namespace Host.Tests
{
    /// <summary>
    /// A role of the test assembly, loaded by the program from its runtime services configuration
    /// (HostFixture names this assembly there), with one command whose model types refer to each
    /// other and whose response holds a nested type, for the Swagger document.
    /// </summary>
    public class HostTestRole : StartupModuleBase
    {
        public override void Configure(IRegistrationBuilder builder)
        {
            builder.RegisterCommandHandlersFromAssembly(typeof(HostTestRole).Assembly);
        }
    }

    [HttpCommand("/tree")]
    [OpenApiCommand("Tree", "Tree", "tree")]
    [OpenApiResponse(typeof(TreeAnswer))]
    public class TreeCommand : CommandDtoBase
    {
        [OpenApiProperty("Root")]
        public TreeNode Root { get; set; }
    }

    public class TreeNode
    {
        [OpenApiProperty("Leaf")]
        public TreeLeaf Leaf { get; set; }
    }

    public class TreeLeaf
    {
        [OpenApiProperty("Parent")]
        public TreeNode Parent { get; set; }
    }

    public class TreeAnswer
    {
        [OpenApiProperty("Reply")]
        public TreeReply Reply { get; set; }
    }

    public class TreeReply
    {
        [OpenApiProperty("Text")]
        public string Text { get; set; }
    }

    public class TreeHandler : CommandHandler<TreeCommand>
    {
        public override Task<object> InvokeAsync(TreeCommand input, Dictionary<string, string> properties)
        {
            return Task.FromResult<object>(new TreeAnswer());
        }
    }
}
