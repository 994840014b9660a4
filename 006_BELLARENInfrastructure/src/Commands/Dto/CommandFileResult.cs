/*
 * File result that holds the whole content in memory as ReadOnlyMemory<byte>, with an optional
 * content type and file name.
 */
using System;

namespace BELLAREN.Infrastructure.Commands.Dto
{
    public class CommandFileResult : CommandFileBaseResult
    {
        public ReadOnlyMemory<byte> FileContents { get; }

        /// <summary>
        /// The array converts implicitly to ReadOnlyMemory&lt;byte&gt;, which wraps the array
        /// rather than copying it, so a null array gives empty memory.
        /// </summary>
        public CommandFileResult(byte[] fileContents, string contentType = null, string fileName = null)
        {
            FileContents = fileContents;
            ContentType = contentType;
            FileName = fileName;
        }

        public CommandFileResult(
            ReadOnlyMemory<byte> fileContents,
            string contentType = null,
            string fileName = null)
        {
            FileContents = fileContents;
            ContentType = contentType;
            FileName = fileName;
        }
    }
}
