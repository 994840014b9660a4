/*
 * File system operations by path: delete, existence check and stream creation.
 */
using System.IO;

namespace BELLAREN.Infrastructure.Files
{
    public interface IFile
    {
        void Delete(string path);

        bool Exists(string path);

        Stream Create(string path);
    }
}
