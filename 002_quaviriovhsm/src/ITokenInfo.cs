namespace quavirio.vhsm
{
    /// <summary>
    /// Odczyt i ustawienia danych dotyczących biblioteki
    /// </summary>
    public interface ITokenInfo
    {
        /// <summary>numer slotu, dla którego zwrócona została struktura</summary>
        ulong SlotNumber { get; }

        /// <summary>identyfikator producenta slotu</summary>
        string SlotManufacturerId { get; }

        /// <summary>opis slotu</summary>
        string SlotDescription { get; }

        /// <summary>true jeżeli slot posiada zainicjalizowany token</summary>
        bool IsTokenPresent {  get;}

        /// <summary>identyfikator producenta tokenu znajdującego się w slocie, dostępny po zainicjalizowaniu tokena znajdującego się w slocie</summary>
        string TokenManufacturerId { get; }

        /// <summary>model tokena, dostępny po zainicjalizowaniu tokena znajdującego się w slocie</summary>
        string TokenModel { get; }

        /// <summary>numer seryjny tokena, dostępny po zainicjalizowaniu tokena znajdującego się w slocie</summary>
        string TokenSerialNumber { get; }

        /// <summary>etykieta ustawiona dla tokena, dostępne po zainicjalizowaniu tokena znajdującego się w slocie</summary>
        string TokenLabel { get; }

        /// <summary>
        /// Slot state as reported by the module; values depend on the library behind it.
        /// </summary>
        bool IsTokenInitialized { get; }

        string PrintInfo();
    }
}
