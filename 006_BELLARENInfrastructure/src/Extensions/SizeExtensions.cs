namespace BELLAREN.Infrastructure.Extensions
{
    public static class SizeExtensions
    {
        /// <summary>
        /// Megabytes to bytes.
        /// </summary>
        public static long ToSizeInBytes(this long megabytes)
        {
            return megabytes * 1024 * 1024;
        }
    }
}
