/*
 * Abstract base for file results; only derived classes can set the content type and file name.
 */
namespace BELLAREN.Infrastructure.Commands.Dto
{
    public abstract class CommandFileBaseResult
    {
        public string ContentType { get; protected set; }

        public string FileName { get; protected set; }

        protected CommandFileBaseResult()
        {
        }
    }
}
