using System;
using System.Threading;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.AspNetCore.Extensions.Http;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Commands.Dto;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

/// <summary>
/// Reads the files of the current multipart/form-data request one after another, straight from
/// the request body; sections that are not files are skipped.
/// </summary>
internal class CommandFileReader : ICommandFileReader
{
    /// <summary>
    /// One section of the request with its parsed content disposition.
    /// </summary>
    internal class MultipartSection
    {
        public ContentDispositionHeaderValue ContentDisposition { get; init; }

        public Microsoft.AspNetCore.WebUtilities.MultipartSection Section { get; init; }
    }

    private readonly IHttpContext httpContext;
    private ICommandDto command;
    private MultipartReader reader;

    public CommandFileReader(IHttpContext httpContext)
    {
        this.httpContext = httpContext;
    }

    public ICommandBufferedFile CurrentFile { get; private set; }

    public void AttachCommand(ICommandDto command)
    {
        this.command = command;
    }

    public async Task<ICommandFilePartReader> ReadNextFile(CancellationToken cancellationToken = default)
    {
        if (this.command == null)
        {
            throw new InvalidOperationException("No command attached to the file reader.");
        }

        this.reader ??= CreateReader();

        Microsoft.AspNetCore.WebUtilities.MultipartSection section;
        while ((section = await this.reader.ReadNextSectionAsync(cancellationToken)) != null)
        {
            if (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var contentDisposition)
                || !contentDisposition.IsFileDisposition())
            {
                continue;
            }

            var part = new MultipartSection { ContentDisposition = contentDisposition, Section = section };
            var file = new BufferedFile(part);
            CurrentFile = file;
            return new FilePartReader(part, file);
        }

        CurrentFile = null;
        return null;
    }

    private MultipartReader CreateReader()
    {
        var request = ((IHttpContextAccessor)this.httpContext).HttpContext.Request;
        var boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(request.ContentType).Boundary).Value;
        if (string.IsNullOrWhiteSpace(boundary))
        {
            throw new InvalidOperationException("The request has no multipart boundary.");
        }

        return new MultipartReader(boundary, request.Body);
    }
}
