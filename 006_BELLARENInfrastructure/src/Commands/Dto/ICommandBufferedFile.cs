/*
 * Describes a buffered file part by form field and file name, with a size that may be null.
 */
namespace BELLAREN.Infrastructure.Commands.Dto
{
    public interface ICommandBufferedFile
    {
        string FieldName { get; }

        string FileName { get; }

        long? Size { get; }
    }
}
