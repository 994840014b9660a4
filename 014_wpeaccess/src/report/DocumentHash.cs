/*
 * Holds a document digest as uppercase hex along with the algorithm and file name, and builds one
 * from bytes or from a file path. The path form reads the whole file and hands it to the byte
 * form.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace wpe.access.report
{
    public class DocumentHash
    {
        /// <summary>
        /// Wartość HASH
        /// </summary>
        /// <value></value>
        public string HexHash { get; set; }
        /// <summary>
        /// Algorytm HASH
        /// </summary>
        /// <value></value>
        public string Algorithm { get; set; }
        /// <summary>
        /// Nazwa pliku
        /// </summary>
        /// <value></value>
        public string Name { get; set; }

        public override string ToString()
        {
            return "\t\tHex hash: " + HexHash + "\n\t\tAlgorithm: " + Algorithm + "\n\t\tPlik: " + Name;
        }

        /// <summary>
        /// HashAlgorithm.Create resolves the algorithm by name, SHA512 by default. BitConverter's
        /// output has its dashes removed, so a 64-byte SHA512 digest becomes 128 uppercase hex
        /// characters.
        /// </summary>
        public static DocumentHash Calc(byte[] document,string name = null, string hashAlgName = "SHA512"){
            HashAlgorithm hasher = HashAlgorithm.Create(hashAlgName);
            DocumentHash hash = new DocumentHash{
                Name = name, Algorithm = hashAlgName, HexHash = BitConverter.ToString(hasher.ComputeHash(document)).Replace("-","")
            };
            return hash;
        }
        
        public static DocumentHash Calc(string documentPath,string name = null, string hashAlgName = "SHA512"){
            byte[] document = File.ReadAllBytes(documentPath);
            return DocumentHash.Calc(document,name,hashAlgName);
        }

    }
}
