/*
 * File result that hands over a Stream instead of bytes; LeaveOpen, false by default, is stored as
 * given for whoever consumes the stream.
 */
using System.IO;

namespace BELLAREN.Infrastructure.Commands.Dto
{
    public class CommandFileStreamResult : CommandFileBaseResult
    {
        public Stream FileContents { get; }

        public bool LeaveOpen { get; }

        public CommandFileStreamResult(Stream fileContents, string contentType = null, string fileName = null, bool leaveOpen = false)
        {
            FileContents = fileContents;
            LeaveOpen = leaveOpen;
            ContentType = contentType;
            FileName = fileName;
        }
    }
}
