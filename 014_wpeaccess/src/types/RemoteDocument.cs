using System.IO;

namespace wpe.access.types
{
    /// <summary>
    /// Dokument przesyłany do usługi WPE.
    /// </summary>
	public class RemoteDocument
	{
        /// <summary>
        /// Treść dokumentu binarnie
        /// </summary>
        /// <value></value>
        public byte[] Bytes { get; set; }
        /// <summary>
        /// Nazwa dokumentu - w przypadku przesłania dokumentu+sygnatury załączonej regenerowana jest istniejąca w dokumencie
        /// </summary>
        /// <value></value>
        public string Name { get; set; }
        /// <summary>
        /// Funkcja skrótu w formacie anstępującym (w wielkich literach):  SHA-1, SHA-256, SHA-512, ripemd160
        /// </summary>
        /// <value></value>
        public string DigestAlg { get; set; }

		/// <summary>
		/// Name is ignored here. A document that has only DigestAlg set counts as non-empty.
		/// </summary>
		public bool Empty() {
			return Bytes == null && DigestAlg == null;
		}
		public static RemoteDocument LoadFile(string path) {
			// Reads the whole file into memory. A missing file throws FileNotFoundException.
			return new RemoteDocument {Bytes = File.ReadAllBytes(path), Name = Path.GetFileName(path)};
		}
	}
}
