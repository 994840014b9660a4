/*
 * Adapts multipart upload data to the command file interfaces. BufferedFile describes a streamed
 * section using only its Content-Disposition header, FormFile wraps an IFormFile from the form
 * collection, and FilePartReader pairs a section's body stream with the BufferedFile built from
 * that same section.
 */
using BELLAREN.Infrastructure.Commands.Dto;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.AspNetCore.Extensions.Http;

internal record BufferedFile : ICommandBufferedFile
{
   private readonly ContentDispositionHeaderValue _contentDisposition;

   public BufferedFile(CommandFileReader.MultipartSection x)
   {
      // Only the header is kept and the body is never read here, so Size reports the header's size
      // parameter, not a byte count.
      _contentDisposition = x.ContentDisposition;
   }

   #region Implementation of ICommandBufferedFile

   #region Overrides of Object

   /// <inheritdoc />
   public override string ToString()
   {
      StringBuilder content = new();
      // Start by printing the class name !!!
      content.Append("HttpCommandBufferedFile");
      // print the object
      content.Append(" { ");
      // PrintMembers always returns true, so the output is, for example, "HttpCommandBufferedFile
      // { FieldName = doc, FileName = a.txt, Size = 12 }".
      if (PrintMembers(content))
         content.Append(' ');
      content.Append('}');
      return content.ToString();
   }

   #endregion

   protected virtual bool PrintMembers(StringBuilder builder)
   {
      RuntimeHelpers.EnsureSufficientExecutionStack();
      builder.Append("FieldName = ");
      builder.Append(FieldName);
      builder.Append(", FileName = ");
      builder.Append(FileName);
      builder.Append(", Size = ");
      // A missing size prints as nothing, because ToString on an empty nullable long returns an
      // empty string.
      builder.Append(Size.ToString());
      return true;
   }

   /// <inheritdoc />
   public string FieldName => _contentDisposition.Name.Value;

   /// <inheritdoc />
   public string FileName => _contentDisposition.FileNameStar.Value ??
                             _contentDisposition.FileName.Value ??
                             _contentDisposition.Name.Value ??
                             string.Empty;

   /// <inheritdoc />
   public long? Size => _contentDisposition.Size;

   #endregion
}

internal class FormFile: ICommandFile
{
   private readonly IFormFile _file;

   public FormFile(IFormFile x)
   {
      _file = x;
   }

   #region Implementation of ICommandFile

   /// <inheritdoc />
   public long Size => _file.Length;

   /// <inheritdoc />
   public string FieldName => _file.Name;

   /// <inheritdoc />
   public string FileName => _file.FileName;

   /// <inheritdoc />
   public async Task<byte[]> GetContent(CancellationToken cancellationToken = default)
   {
      // Holds the whole upload in memory: an upload of Length bytes ends up as one array of that
      // size.
      await using var memoryStream = new MemoryStream();
      await _file.CopyToAsync(memoryStream, cancellationToken);
      return memoryStream.ToArray();
   }

   /// <inheritdoc />
   public Task CopyToAsync(Stream target, CancellationToken cancellationToken = default)
   {
      return _file.CopyToAsync(target, cancellationToken);
   }

   #endregion
}

internal class FilePartReader: ICommandFilePartReader
{
   private readonly CommandFileReader.MultipartSection _section;

   public FilePartReader(CommandFileReader.MultipartSection x, BufferedFile file)
   {
      _section = x;
      CurrentFile = file;
   }

   #region Implementation of ICommandFilePartReader

   /// <inheritdoc />
   public ICommandBufferedFile CurrentFile { get; }

   /// <inheritdoc />
   public Stream Stream => _section.Section.Body;

   #endregion
}
