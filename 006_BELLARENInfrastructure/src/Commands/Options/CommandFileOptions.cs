namespace BELLAREN.Infrastructure.Commands.Options
{
    /// <summary>
    /// File settings shared by all commands; a null limit means no default is set.
    /// </summary>
    public class CommandFileOptions
    {
        /// <summary>
        /// Domyślny limit wielkości komendy
        /// </summary>
        public long? SizeLimit { get; set; }
    }
}
