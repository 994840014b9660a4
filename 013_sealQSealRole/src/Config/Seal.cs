using System.Text.Json.Serialization;
using quavirio.vhsm;


namespace seal.QSealRole.Config
{
    /// <summary>
    /// One token entry in the seal configuration file.
    /// </summary>
    public class Seal
    {
        /// <summary>
        /// System jaki zawiera ten element HSM.
        /// Aktualnie pobierany w trakcie ładowania biblioteki
        /// </summary>
        public string OS { get; set; }
        /// <summary>
        /// Parametr identyfikuje nr slota na tokenie.
        /// Musi być zastosowany albo Slot, albo Label
        /// </summary>
        public ulong? Slot { get; set; }
        /// <summary>
        /// Parametr identyfikuje tekstowy label tokena.
        /// Musi być zastosowany albo Slot, albo Label
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// Hasło do tokena.
        /// </summary>
        public string? Pin { get; set; }

        /// <summary>
        /// True - w systemie dostępna biblioteka Cryptoki dla tokena
        /// </summary>
        [JsonIgnore]
        public bool IsOnline { get; set; } = false;

        /// <summary>
        /// Pathname w systemie do biblioteki Cryptoki służącej do obsługi tego Tokena.
        /// </summary>
        public string Cryptoki { get; set; }
        /// <summary>
        /// Sam token - jeżeli jest już dostępny
        /// </summary>
        [JsonIgnore]
        public IToken Token { get; set; } = null;
    }
}
