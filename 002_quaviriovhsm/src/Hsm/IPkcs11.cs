using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Net.Pkcs11Interop.HighLevelAPI;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using quavirio.vhsm.Config;

namespace quavirio.vhsm.Hsm
{

    /// <summary>
    /// Interfejs obsługi PKCS11
    /// </summary>
    interface IPkcs11
    {
        /// <summary>
        /// Inicjalizuje token PKCS#11 na zadanym slocie <code>Pkcs11Test.ExSlot13InitToken</code>
        /// </summary>
        /// <param name="slot">Identyfikator slota</param>
        /// <param name="label">Etykieta tokena</param>
        /// <param name="pin">PIN użytkownika</param>
        /// <param name="sopin">PIN supuer użytkownika</param>
        Slot11 CreateSlot(ulong slot, string label, String pin, String sopin);
        /// <summary>
        /// inicjalizuje token ponownie
        /// </summary>
        void DeleteSlot(ulong slot);

        /// <summary>
        /// The limit caps how many slots are read.
        /// </summary>
        void PrintLibInfo(int limit);

        /// <summary> Zwraca listę slotów na tokenie PKCS#11 się znajdują</summary>
        /// <param name="limit">ilość pobranych slotów w przypadku braków pamieci </param>
        /// <returns>Listę identyfikatorów slotów, na których znajdują się tokeny</returns>
        IList<IToken> GetTokens(int limit);

        /// <summary>Poszukuje tokena na podstawie hasha klucza publicznego certyfikatu.</summary>
        /// <param name="certHash">Hash klucza publicznego certyfikatu</param>
        /// <returns>Lista zawierające slot numer i serial</returns>
        IList<IToken> GetTokens(Byte[] certHash);

        /// <summary>
        /// Uzyskaj informacje o slocie z podaną etykietą
        /// </summary>
        /// <param name="label">Etykieta szukanego slota</param>
        /// <returns>Slot11 z informacją o slocie o podanej etykiecie</returns>
        Slot11 GetSlot(string label);

        /// <summary>
        /// Uzyskaj informacja o slocie z podanym numerem
        /// </summary>
        /// <param name="slot">Numer szukanego slota </param>
        /// <returns>Slot11 z informacją o slocie</returns>
        Slot11 GetSlot(ulong slot);

        /// <summary>
        /// Uzyskaj informacje o wszystkich slotach
        /// </summary>
        /// <returns>Lista slot11 zawirająca informacje o slotach</returns>
        IList<Slot11> GetSlots();

        /// <summary>
        /// Dodaje certyfikat do tokena 
        /// </summary>
        /// <param name="cert">Certyfikat do dodania</param>
        /// <param name="alias">Etykieta certyfikatu</param>
        /// <param name="slot">Numer slota na którym zapisywany jest certyfikat</param>
        /// <param name="userPin">PIN użytkownika w celu modufikacji</param>
        void AddCert(X509Certificate cert, String alias, ulong slot, string userPin);

        /// <summary>
        /// Dodaje łancuch certyfikatów do tokena
        /// </summary>
        /// <param name="certs">Lista certyfikatów do importu i posortowania względem siebie</param>
        /// <param name="alias">Etykieta certyfikatu, dodawana do kolejnych certyfikatów w łańcuchu</param>
        /// <param name="slot">Identyfikator slota w którym zapisywany jest łańcuch</param>
        /// <param name="userPin">PIN użytkownika w celu modyfikacji</param>
        void AddChain(IList<X509Certificate> certs, String alias, ulong slot, string userPin);

        /// <summary>Wyszukuje certyfikatu po haśle klucza publickznego</summary>
        /// <param name="hash">Hash klucza publicznego certyfikatu</param>
        /// <param name="slot">Slot numer, na którym jest token</param>
        /// <param name="userPin">PIN użytkownika w celu odczytu tokena</param>
        /// <returns>X509</returns>
        X509Certificate GetCert(byte[] hash, ulong slot, string userPin);

        /// <summary>
        /// Wyszukuje certyfikat na tokenie
        /// </summary>
        /// <param name="subject">Podmiot certyfikatu w formacie "CN=...,O=...,C=PL"</param>
        /// <param name="serial">Numer seryjny certyfikatu</param>
        /// <param name="issuer">Wystawca certyfikatu w formacie "CN=...,O=...,C=PL"</param>
        /// <param name="slot">Identyfikator slota</param>
        /// <param name="userPin">PIN użytkownika</param>
        /// <returns>istniejący certyfikat lub null jesżeli na podstawie podanej argumentów wyszukiwania certyfikat nie istnieje</returns>
        IList<X509Certificate> GetCerts(X509Name subject, BigInteger serial, X509Name issuer, ulong slot, string userPin);

        /// <summary>
        /// Pobiera Certyfikaty, na tokenie
        /// </summary>
        /// <param name="outdated">Czy pobierać przeterminowane</param>
        /// <param name="slot">Slot w którym certyfikat jest przechowywany</param>
        /// <param name="pin">PIN użytkownika w celu modyfikacji tokena</param>
        /// <returns>List certyfikatów</returns>
        IList<X509Certificate> GetCertsWithPrvKey(bool outdated, ulong slot, string pin); // zwraca certyfikaty dla których istnieje klucz prywatny

        /// <summary>
        /// Pobiera wszystkie certyfikaty w słocie
        /// </summary>
        /// <param name="slot">Identyfikator slota</param>
        /// <param name="userPin">PIN użytkownika w celu modyfikacji tokena</param>
        /// <returns>Lista certyfikatów na tokenie</returns>
        IList<X509Certificate> GetAllCertificates(ulong slot, string userPin); // wszystkie znajdujące się na tokenkie

        /// <summary>
        /// Pobiera łańcuch certyfikatów zaczynając od przekazanego w argumencie.
        /// </summary>
        /// <param name="cert">Certyfikat certyfikat z którego zostanie zładowany łańcuch.
        /// Jeżeli łańcuch nie jest ustawiony i parametr ma wartość null zostanie zwrócony pusty łańcuch</param>
        /// <param name="slot">Identyfikator slota w którym znajduje łańcuch</param>
        /// <param name="userPin">PIN użytkownika w celu modyfikcji certyfikatów</param>
        /// <returns>Lista (łańcuch) certyfikatów zawierająca przekazany w argumencie certyfikat</returns>
        IList<X509Certificate> GetChain(X509Certificate cert, ulong slot, string userPin);

        /// <summary>Sprawdza czy klucz prywatny jest ustawiony na tokenie</summary>
        /// <param name="pubKey">Klucz publiczny odpowiadający przechowywanemu na tokenie</param>
        /// <param name="slotNum">Numer slota</param>
        /// <param name="userPin">PIN użytkownika w celu modyfikacji tokena</param>
        /// <returns>true jeżeli klucz na tokenie jest ustawiony</returns>
        Boolean IsKeyPair(AsymmetricKeyParameter pubKey, ulong slotNum, string userPin);

        /// <summary>
        /// Generuje parę kluczy na tokenie
        /// </summary>
        /// <param name="keyType">Typ klucza</param>
        /// <param name="keyLen">Długość klucza</param>
        /// <param name="alias">Etykieta klucza</param>
        /// <param name="slotNum">Identyfikator slota na którym znajduje sie token</param>
        /// <param name="userPin">PIN użytkownika w celu modyfikcji tokena</param>
        AsymmetricKeyParameter GenKeyPair(KeyType keyType, KeyLen keyLen, String alias, ulong slotNum, string userPin);

        /// <summary>
        /// Generuje żądanie certyfikatu w wersji PKCS#10
        /// </summary>
        /// <param name="x500Name">atrybuty z którymi generowane jest żądanie</param>
        /// <param name="pubKey">Klucz publiczny jaki będzie zawarty w cjertyfikacie</param>
        /// <param name="hashAlgorithmName">Funkcja skrótu</param>
        /// <param name="slotNum">Identyfikator slota</param>
        /// <param name="userPin">Token PIN użytkownika tokena, używany do operacji z tokenem</param>
        /// <returns>Podpisane żądanie w wersji PKCS#10</returns>
        Pkcs10CertificationRequest GetCSR(String x500Name, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithmName, ulong slotNum, string userPin);

        /// <summary>
        /// Tworzy podpis na tokenie lub lokalnie
        /// </summary>
        /// <param name="toSign">Dane do podpisania</param>
        /// <param name="pubKey">Klucz publiczny</param>
        /// <param name="hashAlgorithm">Funkcja skrótu</param>
        /// <param name="slotNum">Identyfikator slota</param>
        /// <param name="upin">Token PIN użytkownika tokena, używany do operacji z tokenem</param>
        /// <returns>Podpis w wersji ASN.1</returns>
        byte[] Signature(byte[] toSign, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm, ulong slotNum, string upin);

        /// <summary>
        /// Weryfikuje podpis
        /// </summary>
        /// <param name="hash">Dane</param>
        /// <param name="signature">Podpis złożony na danych</param>
        /// <param name="pubKey">Klucz publiczny</param>
        /// <param name="hashAlgorithm">Funkcja skrótu</param>
        /// <param name="slotNum">Identyfikator slota</param>
        /// <param name="upin">Token PIN użytkownika tokena, używany do operacji z tokenem</param>
        /// <returns>true w przypadku udanej walidacji podpisu</returns>
        bool Verify(byte[] hash, byte[] signature, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm, ulong slotNum, string upin);

        
        /// <summary>
        /// Pobiera token na podstawie slota 
        /// </summary>
        /// <param name="slot">Identyfikator slota</param>
        /// <param name="upin">Token PIN użytkownika w celu modyfikacji tokena</param>
        /// <returns>Implementacja interfejsu <code>IToken</code></returns>
        IToken GetToken(ulong slot, string upin);

        /// <summary>
        /// Zwraca token na podstawie identyfikatora 
        /// </summary>
        /// <param name="label">Identyfikator slota</param>
        /// <param name="upin">Token PIN użytkownika</param>
        /// <returns>token</returns>
        IToken GetToken(string label, string upin);

        /// <summary>
        /// Wyszukuje certyfikat 
        /// </summary>
        /// <param name="subject">Obiekt z danymi wyszukiwania</param>
        /// <param name="slot">Identyfikator slota</param>
        /// <param name="userPin">Token PIN użytkownika tokena, używany do operacji z tokenem</param>
        /// <returns>Certyfikat na podstawie podanego jako argument wzorca / pierwszy znaleziony lub null</returns>
        X509Certificate GetCert(X509Name subject, ulong slot, string userPin);

        /// <summary>
        /// Weryfikuje czy na tokenie znajduje się klucz na podstawie 
        /// </summary>
        /// <param name="alias">itetykieta klucza</param>
        /// <param name="slot">Identyfikator slota</param>
        /// <param name="userPin">Token PIN użytkownika tokena, używany do operacji z tokenem</param>
        /// <returns>Klucz publiczny na podstawie podanego jako argument wzorca / pierwszy znaleziony lub null</returns>
        AsymmetricKeyParameter GetPublicKey(String alias, ulong slot, string userPin);

        /// <summary>
        /// zwraca wszystkie klucze publiczny
        /// </summary>
        /// <param name="slot">Numer slota</param>
        /// <param name="userPin">Token PIN użytkownika tokena, używany do operacji z tokenem</param>
        /// <returns>Lista kluczy publicznych na docelowym tokenie</returns>
        IList<AsymmetricKeyParameter> GetAllPublicKeys(ulong slot, string userPin);

        /// <summary>
        /// Zwraca klucz prywatny z tokena
        /// </summary>
        /// <param name="slot">Token PIN użytkownika</param>
        /// <param name="userPin">PIN użytkownika</param>
        /// <returns>Klucz prywarny nie zwraca parametrów, bo jest nieeksportowalny, tylko identyfikator pod którym jest używany przez inne biblioteki na tokenach</returns>
        AsymmetricKeyParameter GetPrivateKey(ulong slot, string userPin);

        /// <summary>
        ///  Zwraca ilość kluczy prywatnych obsługiwanych przez bibliotekę
        /// </summary>
        /// <param name="slot">Numer slota urządzenia</param>
        /// <param name="userPin">PIN użytkownika w celu modyfikacji tokena</param>
        /// <returns>liczb kluczy prywatnych na</returns>
        int GetPrivKeysNumber(ulong slot, string userPin);

        /// <summary>
        /// Zwraca etykietę klucza prywatnego
        /// </summary>
        /// <param name="label">etykieta klucza</param>
        /// <returns>etykiela/alias klucza</returns>
        string GetAlias(string label);

        /// <summary>
        /// Meaning of the returned address is up to the implementation.
        /// </summary>
        string Address();

    }

    /// <summary>
    /// Raczkujący interfejs slot11
    /// </summary>
    interface ISlot11
    {
        /// <summary>
        /// Numer slotu
        /// </summary>
        ulong Num { get; set; }

        /// <summary>
        /// etykieta urządzenia
        /// </summary>
        string Label { get; set; }

        /// <summary>
        /// Numer seryjny
        /// </summary>
        string Serial { get; set; }

    }
}
