using System.Collections.Generic;
using System.Security.Cryptography;
using quavirio.vhsm;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

namespace quavirio.vhsm
{
    /// <summary>
    /// Contract for one token in one HSM slot: its certificates, key pairs, requests, signing and
    /// verification.
    /// </summary>
    public interface IToken
    {
        /// <summary>
        /// Etykieta tokena
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Alias do oznaczenia slotu
        /// </summary>
        string Alias { get; }

        /// <summary>
        /// Czy w slocie mozna utworzyc tylko jedna actywna para kluczy ?
        /// True jestpotrzebny w kazzie gdy uzywany modul HSM nie posiada
        /// identyfikatora CKA_ID. Wtedzy nie dziala mechanizm
        /// odnajdowania dopasowania pomedzy kluczem prywatnym,
        /// a cetrafikatm przez id. Zamist poleaga sie na specyfice
        /// HSM-u, ktry pozawala na umieszczenie dwu kluczy w slocie.
        /// </summary>
        static bool ONLY_ONE_KEY_ON_SLOT = false;
        /// <summary>
        /// Shared default RSA signature padding for implementations, PKCS#1 v1.5 unless reassigned;
        /// being a static field, a change affects every token in the process.
        /// </summary>
        static RSASignaturePadding RSA_SIGNATURE_PADDING = RSASignaturePadding.Pkcs1;

        /// <summary>
        /// Slot number of the token, as given to CreateToken or GetToken on IVhsm.
        /// </summary>
        ulong Slot { get; }

        /// <summary>
        /// Write-only, so the PIN cannot be read back through this interface.
        /// </summary>
        string Pin { set; }

        /// <summary>
        /// Dodaj certyfikat do slotu. Klucz prywatny musi znajdowac sie w module
        /// Uwaga jezeli jest juz certyfikat ale w wersji podstawowej, to zostanie 
        /// usunetu i zatstanie zastapiony parametrem.
        /// </summary>
        /// <param name="cert"></param>
        /// <param name="alias"></param>
        void AddCertificate(X509Certificate cert, string alias = null);

        /// <summary>
        /// Dodaj ci¹g certyfikatów umo¿liwiaj¹c przypisanie do alisa (do nazwy). 
        /// Zastapce daricj AddCertificates
        /// <br>Je¿eli alias bedzie p³       ¦   stry to cysik slow nie bedzie mia³ przypisanego alisu
        /// Implementacja nie moze kozystaac z metodz¹ AddCertificate,
        /// poniewa³etyka slotu inaczej jest zdefiniowan¹ dla ci¹gu 
        /// ni¿dlapojedynczego certyfikatu.
        /// </summary>
        /// <param name="chain">Pe³ny lancuch do korzenia</param>
        /// <param name="alias"></param>
        void AddChain(IList<X509Certificate> chain, string alias = null);

        /// <summary>
        /// Zwraca certyfkaty z modulu, ktorego hasz taki parzystu bedzie,
        /// bedzie przeszukiwany dissct/subject/issuer i jezeli bedzie 
        /// takli jezrli w przyszlosic bedzie podany.
        /// wwywolanie bez parametru zgwarantuje pobranie certyfikatu
        /// w wersji "leaf" jezeli ten wystepuje w wersji podstawowej
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        X509Certificate GetCertificate(byte[] hash=null);

        /// <summary>
        /// Zwraca certyfiakty z modulu, ktorego subject/serial/issuer sa takie same
        /// jak w subject/serial/issuer
        /// </summary>
        /// <param name="subject"></param>
        /// <returns></returns>
        IList<X509Certificate> GetCertificates(X509Name subject, BigInteger serial, X509Name issuer);

        /// <summary>
        /// Zwraca wysztkie certyfiakty dla ktorych istnieje klucz
        /// bedzie zawsze taka sama ilosc jak w @see NumberOfPrivKeys
        /// ALE moga byc inne klucze prywatne niz te powiazane
        /// z certyfikatami.
        /// </summary>
        /// <param name="outdated">true - zwraca tylkoprzedawnione
        /// certyfikaty</param>
        /// <returns></returns>
        IList<X509Certificate> GetCertificatesWithPrivateKeyHandle(bool outdated);

        /// <summary>
        /// Zwraca wszystkie certyfikaty z slotu
        /// te certyfikaty ktore nie maja klcuza prywatnego
        /// </summary>
        /// <returns></returns>
        IList<X509Certificate> GetAllCertificates();

        /// <summary>
        /// Zwraca ci¹g certyfikatòw wraz z certyfikatem pocz¹tkowym.
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        IList<X509Certificate> GetChain(X509Certificate cert);

        /// <summary>
        /// Get public key identified bu its alias
        /// </summary>
        /// <param name="alias"></param>
        /// <returns></returns>
        AsymmetricKeyParameter GetPublicKey(string alias = null);

        /// <summary>
        /// Get all public keys, which are links to certificates with
        /// not available private keys
        /// </summary>
        /// <returns></returns>
        IList<AsymmetricKeyParameter> GetAllPublicKeys();

        /// <summary>
        /// Liczba obiektow prywatnych
        /// </summary>
        /// <returns></returns>
        int NumberOfPrivKeys();

        /// <summary>
        /// Returns the public half of the new pair; pass it to GenP10CSR, Signature and
        /// Verification to pick the matching private key.
        /// </summary>
        AsymmetricKeyParameter GenKeyPair(KeyType keyType, KeyLen keyLen, string alias = null);


        /// <summary>
        /// Format PKCS#10. Bieze pod uwage szystkie rodzaje kluczy (RSA, DSA, ECDSA)
        /// </summary>
        /// <param name="x500Name"></param>
        /// <param name="pubKey"></param>
        /// <param name="hashAlgorithm"></param>
        /// <returns></returns>
        Pkcs10CertificationRequest GenP10CSR(string x500Name, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm);

        /// <summary>
        /// Podpis danych. To co wchs zwrci trzeba uznac za podpis.
        /// Nie identyfikuj¹ przypadków RSA,RSA_MD5, RSA_SHA1, DSA....
        /// </summary>
        /// <param name="toSign"></param>
        /// <param name="pubKey"></param>
        /// <param name="hashAlgorithm"></param>
        /// <returns></returns>
        byte[] Signature(byte[] toSign, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm);

        /// <summary>
        /// Weryfikacja podpisu..
        /// </summary>
        /// <param name="hash"></param>
        /// <param name="signature"></param>
        /// <param name="pubKey"></param>
        /// <param name="hashAlgorithm"></param>
        /// <returns></returns>
        bool Verification(byte[] hash, byte[] signature, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm);


        /// <summary>
        /// Sprawdza czy dla klucza publicznego znajduje sie
        /// w HSM-ie klucz prywatny.
        /// </summary>
        /// <param name="pubKey"></param>
        /// <returns></returns>
        bool HasPrivKey(AsymmetricKeyParameter pubKey);

        /// <summary>
        /// Zwraca typ InvolvedKeys (RSA, EC )
        /// </summary>
        /// <returns></returns>
        KeyType GetKeyType();

        /// <summary>
        /// Oblicza skrt zgodnie z podanym algorytmem
        /// </summary>
        /// <param name="toHash"></param>
        /// <param name="hashAlgorithm"></param>
        /// <returns></returns>
        byte[] Digest(byte[] toHash, HashAlgorithmName hashAlgorithm);

        /// <summary>
        /// Informacje o funkcjonowaniu modulu HSM
        /// </summary>
        /// <returns></returns>
        ITokenInfo GetInfo();

        /// <summary>
        /// Drukuj informacje o funkcjonowaniu Executora i wszystkich cerytfikatach i adresie portfela
        /// </summary>
        /// <returns></returns>
        string PrintInfo();
    }
}
