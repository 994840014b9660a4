/*
 * A returned file with status fields. GetInstance reads the whole file and uses the path as Name,
 * leaving MimeType unset.
 */
using System.IO;

namespace quavirio.websig.WebSig.DTO
{
  public class RemoteFileWithStatus : RemoteStatus
  {
    public byte[]? Bytes { get; set; }

    public string? Name { get; set; }

    public string? MimeType { get; set; }

    public static RemoteFileWithStatus GetInstance(string path)
    {
      return new RemoteFileWithStatus() {
        Bytes = File.ReadAllBytes(path),
        Name = path
      };
    }

    public bool IsEmpty()
    {
      // True only when there are no bytes and no name.
      return (Bytes == null || Bytes.Length == 0) && (Name == null);
    }
  }
}
