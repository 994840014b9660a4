/*
 * Implements the file abstraction by passing delete, exists and create calls straight to
 * System.IO.File, through one shared static instance.
 */
using System.IO;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Files;

internal class FileSystem : IFile
{
    private static readonly FileSystem _instance = new FileSystem();
    public static FileSystem Instance => _instance;
    #region METHODS

    public void Delete(string filePath)
    {
        File.Delete(filePath);
    }

    public bool Exists(string filePath)
    {
        return File.Exists(filePath);
    }

    public Stream Create(string file)
    {
        // File.Create overwrites an existing file and returns an open stream that the caller must
        // dispose.
        return File.Create(file);
    }
    #endregion // METHODS
}
