using wpe.access.types;

namespace wpe.access.report
{
    /// <summary>
    /// Status dokumentu
    /// </summary>
	public class RemoteStatusDocument : RemoteStatus
    {
        public byte[] Bytes { get; set; }
        /// <summary>
        /// Nazwa dokumentu
        /// </summary>
        /// <value></value>
        public string Name { get; set; }
        /// <summary>
        /// Funkcja skrótu
        /// </summary>
        /// <value></value>
        public string DigestAlg { get; set; }

        /// <summary>
        /// Counts a zero-length array as empty too, unlike RemoteDocument.Empty.
        /// </summary>
        public bool Empty() {
			return Bytes == null || Bytes.Length == 0;
		}
    }
}
