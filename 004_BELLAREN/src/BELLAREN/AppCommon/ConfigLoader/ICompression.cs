namespace BELLAREN.AppCommon.ConfigLoader;

public interface ICompression
{
    /// <summary>
    /// Defaults to IfNewer, so files at the destination are replaced only by newer archive entries
    /// unless the caller asks otherwise.
    /// </summary>
    void ImprovedExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName,
        Overwrite overwriteMethod=Overwrite.IfNewer);
}
public enum Overwrite
{
    IfNewer,    // only new file will be copied and replace the existing at target directory
    Always,     // Always extract all files and replace the existing at target directory
    Never       // Don't extract any file from archive and overwrite the existing at target directory
}
