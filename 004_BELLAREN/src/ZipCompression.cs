/*
 * Extracts every entry of a zip archive into a directory through a shared Instance, deciding per
 * file whether to write by an Overwrite policy. Each entry's target is resolved to a full path and
 * checked to lie inside the destination. Missing folders are created before any file is written
 * into them.
 */
using System;
using System.IO;
using System.IO.Compression;
using BELLAREN.AppCommon.ConfigLoader;
using BELLAREN.Infrastructure.Logging;

internal class ZipCompression : ICompression
{
    private static readonly ILogger _logger = LogManager.Get(nameof (ZipCompression));
    private static readonly ZipCompression _compression = new ZipCompression();

    public static ZipCompression Instance => ZipCompression._compression;

    private static void LogMessage(string message) => ZipCompression._logger.Trace(nameof (LogMessage), (object) message);

    public void ImprovedExtractToDirectory(
        string sourceArchiveFileName,
        string destinationDirectoryName,
        Overwrite overwriteMethod = Overwrite.IfNewer)
    {
        ZipCompression.LogMessage("Open zip archive .." + sourceArchiveFileName);
        using (ZipArchive zipArchive = ZipFile.OpenRead(sourceArchiveFileName))
        {
            foreach (ZipArchiveEntry entry in zipArchive.Entries)
                ZipCompression.ExtractToFile(entry, destinationDirectoryName, overwriteMethod);
        }
    }

    private static void ExtractToFile(
        ZipArchiveEntry fileToExtract,
        string extractLocation,
        Overwrite overwriteMethod = Overwrite.IfNewer)
    {
        string destination = Path.GetFullPath(string.IsNullOrEmpty(extractLocation) ? "." : extractLocation);
        // A trailing separator makes the prefix check below exact; without it, "/out" would also
        // prefix "/outside/file".
        char last = destination[destination.Length - 1];
        if (last != Path.DirectorySeparatorChar && last != Path.AltDirectorySeparatorChar)
            destination += Path.DirectorySeparatorChar;
        string path = Path.GetFullPath(Path.Combine(destination, fileToExtract.FullName));
        // Entries such as "../x" normalize to a path outside the destination and are rejected; the
        // ordinal comparison is also case-sensitive.
        if (!path.StartsWith(destination, StringComparison.Ordinal))
            throw new IOException("Extracting zip entry would result in a file outside the specified destination directory: " + fileToExtract.FullName);
        string directoryName = Path.GetDirectoryName(path);
        ZipCompression.LogMessage("Position:" + directoryName);
        if (!Directory.Exists(directoryName))
        {
            ZipCompression.LogMessage("Create folder: " + directoryName);
            Directory.CreateDirectory(directoryName);
        }
        // Directory entries have an empty Name, so only their folder, created above, is produced.
        if (string.IsNullOrEmpty(fileToExtract.Name))
            return;
        switch (overwriteMethod)
        {
            case Overwrite.Always:
                ZipCompression.LogMessage("Extract without any checks  " + path);
                fileToExtract.ExtractToFile(path, true);
                break;
            case Overwrite.IfNewer:
                // The local file time is widened to DateTimeOffset to compare with the entry's
                // LastWriteTime, and a file that is equal or later is kept.
                if (!File.Exists(path) || (DateTimeOffset) File.GetLastWriteTime(path) < fileToExtract.LastWriteTime)
                {
                    ZipCompression.LogMessage("Extract if newer  " + path);
                    fileToExtract.ExtractToFile(path, true);
                    break;
                }
                break;
            case Overwrite.Never:
                if (File.Exists(path))
                    break;
                ZipCompression.LogMessage("Extract if not exists and never  " + path);
                // The false overwrite flag makes ExtractToFile throw IOException if the file
                // appears between the existence check and the write.
                fileToExtract.ExtractToFile(path, false);
                break;
        }
    }
}
