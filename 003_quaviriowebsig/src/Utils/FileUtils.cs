/*
 * Stream helpers: checking for a PDF by its file header, opening a URL as a response stream and
 * reading a stream fully into a byte array.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace quavirio.websig.Utils
{
  public static class FileUtils
  {
    public static bool IsPdf(byte[] stuff)
    {
      return IsPdf(new MemoryStream(stuff));
    }
    /// <summary>
    /// The stream is disposed when the check ends, so callers must not reuse it afterwards.
    /// </summary>
    public static bool IsPdf(Stream stuff)
    {
      var pdfStr = "%PDF-";
      var pdfMagic = Encoding.ASCII.GetBytes(pdfStr);
      var size = pdfMagic.Length;

      var buf = new byte[size];
      var toRead = size;
      var offset = 0;
      using (var input = stuff) {
        // Read may return fewer bytes than requested, so the loop continues until all five header
        // bytes are in; a stream that ends earlier yields false.
        while (toRead > 0) {
          int read = input.Read(buf, offset, toRead);
          if (read == 0)
            return false;
          toRead -= read;
          offset += read;
        }
      }
      return pdfMagic.SequenceEqual(buf);
    }

    public static Stream Url2Stream(string url)
    {
      WebRequest req = WebRequest.Create(url);
      WebResponse response = req.GetResponse();
      // The caller owns the returned stream, which reads the response body.
      Stream stream = response.GetResponseStream();
      return stream;
    }

    public static byte[] ReadFully(Stream input)
    {
      using (MemoryStream ms = new MemoryStream()) {
        input.CopyTo(ms);
        return ms.ToArray();
      }
    }
  }
}
