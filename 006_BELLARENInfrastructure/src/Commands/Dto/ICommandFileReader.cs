/*
 * Reader contracts: ICommandFileReader takes a command through AttachCommand and returns parts
 * from ReadNextFile, and each part exposes a Stream and the ICommandBufferedFile it belongs to.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Commands.Dto
{
    public interface ICommandFilePartReader
    {
        Stream Stream { get; }

        ICommandBufferedFile CurrentFile { get; }
    }

    public interface ICommandFileReader
    {
        void AttachCommand(ICommandDto command);

        Task<ICommandFilePartReader> ReadNextFile(CancellationToken cancellationToken = default);

        ICommandBufferedFile CurrentFile { get; }
    }
}
