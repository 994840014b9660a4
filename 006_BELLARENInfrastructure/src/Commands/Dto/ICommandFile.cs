/*
 * Contract for an uploaded file whose content can be read whole as bytes or copied into a target
 * stream; both operations take a cancellation token.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Commands.Dto;

public interface ICommandFile
{
    long Size { get; }

    string FieldName { get; }

    string FileName { get; }

    Task<byte[]> GetContent(CancellationToken cancellationToken = default);

    Task CopyToAsync(Stream target, CancellationToken cancellationToken = default);
}
