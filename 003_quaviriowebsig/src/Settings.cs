/*
 * Exposes a logo image and its pixel width X and height Y as process-wide static values. The
 * static constructor runs on first access, reads pict/pieczec_wizualizacja.jpeg relative to the
 * current directory, and takes the size from the first JPEG metadata directory. If that fails, the
 * type initializer throws. Assigning Logo later does not change X and Y.
 */
using System.IO;
using System.Linq;
using MetadataExtractor.Formats.Jpeg;

namespace quavirio.websig
{
  public static class Settings
  {
    public static byte[]? Logo {
      get => _logo;
      set => _logo = value;
    }

    public static int X {
      get => _x;
    }

    public static int Y {
      get => _y;
    }

    private static byte[]? _logo = null;
    private static int _x = 0;
    private static int _y = 0;

    static Settings()
    {
      _logo = File.ReadAllBytes(Path.Combine("pict", "pieczec_wizualizacja.jpeg"));
      var jpeg = JpegMetadataReader.ReadMetadata(new MemoryStream(_logo)).OfType<JpegDirectory>().First();
      _y = jpeg.GetImageHeight();
      _x = jpeg.GetImageWidth();
    }
  }
}
