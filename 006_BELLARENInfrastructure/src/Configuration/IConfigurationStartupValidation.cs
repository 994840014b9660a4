/*
 * Holds a single asynchronous method, ValidateOnStart, for configuration checks at startup.
 */
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Configuration
{
    public interface IConfigurationStartupValidation
    {
        public Task ValidateOnStart();
    }
}
