using System.Threading.Tasks;
using Backend.Tests;
using Xunit;

namespace Autofac.Tests
{
    public class AutofacStartTests : IClassFixture<ProgramFixture>
    {
        private readonly ProgramFixture program;

        public AutofacStartTests(ProgramFixture program)
        {
            this.program = program;
        }

        [Fact]
        public async Task GetRootAnswersOkOnAutofac()
        {
            var response = await program.Client.GetAsync("/");

            Assert.Equal(200, (int)response.StatusCode);
            Assert.Equal("200 - OK", await response.Content.ReadAsStringAsync());
        }
    }
}
