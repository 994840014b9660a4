using System.Threading.Tasks;
using Xunit;

namespace Backend.Tests
{
    [Collection(ProgramCollection.Name)]
    public class StartTests
    {
        private readonly ProgramFixture program;

        public StartTests(ProgramFixture program)
        {
            this.program = program;
        }

        [Fact]
        public async Task GetRootAnswersOk()
        {
            var response = await program.Client.GetAsync("/");

            Assert.Equal(200, (int)response.StatusCode);
            Assert.Equal("200 - OK", await response.Content.ReadAsStringAsync());
        }
    }
}
