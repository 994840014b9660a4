/*
 * Runs a certificate-authority setup ceremony from a JSON file: the constructor loads the PkiDef
 * and opens the virtual HSM at its Hsm.Path, build creates one token per configured certificate on
 * consecutive slots, and list logs the stored chains. For each certificate, build first replaces
 * any token with the same label, then generates a key pair and a PKCS#10 request inside the new
 * token. It then issues an X.509 v3 certificate, signed either by that same token (when Id equals
 * Origin) or by the token labelled Origin. The issuer token and its certificate are read while the
 * subordinate is built, so an issuer must appear earlier in the list than the certificates it
 * signs. Signing is delegated to the token through TokenSignatureFactory, and the result is stored
 * in the token, written as .der and .pem files and, for Token12 tokens, packed into a PKCS#12
 * store.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;

using log4net;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

using quavirio.vhsm.Hsm.FolderHsm;
using quavirio.vhsm.Util;

namespace quavirio.vhsm.Setup
{
  public class Ceremony
  {
    #region Fields
    private readonly ILog _log = LogManager.GetLogger("Ceremony");
    private PkiDef _cfg;
    private IVhsm _vhsm;
    /// <summary>
    /// Digest used both for the PKCS#10 request and for the certificate signature; set
    /// HashAlgorithm before calling build for it to take effect.
    /// </summary>
    private HashAlgorithmName _hashAlgorithm = HashAlgorithmName.SHA512;
    #endregion

    public HashAlgorithmName HashAlgorithm
    {
      get => _hashAlgorithm;
      set => _hashAlgorithm = value;
    }

    ///<summary>Wczytaj konfigurację urzędu certyfikacji</summary>
    public Ceremony(string path)
    {
      string json = File.ReadAllText(path);
      _cfg = Json.Deserialize<PkiDef>(json);
      // The HSM location comes from the loaded configuration, so the JSON must contain an Hsm
      // section with a Path.
      _vhsm = IVhsm.GetInstance(_cfg.Hsm.Path);
    }

    ///<summary>Stwórz konfigurację HSM. Utwórz certificaty w sesjach, wyznaczonych na slotach</summary>
    public void build()
    {
      _log.Info("Konfiguracja HSM:\n" + _vhsm.Configuration());
      // Slots are numbered from 1 in list order, so the third configured certificate goes to slot
      // 3.
      ulong slot = 1;
      foreach (CertificateDef cert in _cfg.Certificates)
      {
        build(cert, slot++);
      }
    }

    ///<summary>Wylistuj konfigurację HSM. Z każdego slotu wylistuj certificaty w sesjach</summary>
    public void list()
    {
      foreach (CertificateDef cert in _cfg.Certificates)
      {
        list(cert);
      }
    }

    ///<summary>Zatowrz certyfikat na wyznaczonym slocie HSM</summary>
    private void build(CertificateDef certificate, ulong slot = 0)
    {
      // usuń wszystkie certyfikaty o takim samym ID
      deleteSlotBefore(_vhsm, certificate.Id);
      // utwórz nowy token
      IToken token = _vhsm.CreateToken(slot, certificate.Id, certificate.Pin);
      // A null token stops the whole build loop with an exception, so later certificates in the
      // list are not built.
      if (token == null)
      {
        throw new System.Data.ConstraintException("Nie utworzono tokenu " + certificate.Id);
      }
      // wygeneruj parę kluczy
      AsymmetricKeyParameter newKeyPair = token.GenKeyPair(nameToType(certificate.Key.Type), (KeyLen)certificate.Key.Size);
      // wygeneruj PKCS10
      Pkcs10CertificationRequest p10 = token.GenP10CSR(certificate.Subject, newKeyPair, _hashAlgorithm);
      // A request that fails its own signature check ends work on this certificate only; build
      // then continues with the next one.
      if (!p10.Verify())
      {
        _log.Error("P10 niepoprawne");
        return;
      }
      // Stays null for self-signed certificates, so no issuer chain is copied into the token
      // later.
      IList<X509Certificate> chain = null;
      // DN podmiotu
      X509Name issuerDN = new X509Name(certificate.Subject);
      // numer seryjny
      BigInteger serialNumber = new BigInteger(certificate.SerialNumber);
      // token podpisujący
      IToken token11;
      // issuer
      X509Name x509Name;
      // issuer serial number
      BigInteger issuerSerialNumber;
      AsymmetricKeyParameter issuerPublicKey;
      // samopodpis, lub podpis krzyżowy
      bool selfMade = certificate.Id.Equals(certificate.Origin);

      // sprawdź czy potrzeba szukać issuera
      if (selfMade)
      {
        // Self-signed case: the issuer name and serial are the certificate's own, the new token
        // signs, and the key in the request serves as the issuer key.
        x509Name = issuerDN;
        issuerSerialNumber = serialNumber;
        token11 = token;
        issuerPublicKey = p10.GetPublicKey();
      }
      else
      {
        // The issuer token is opened with this certificate's Pin; only ArgumentException is caught
        // here, so the chain-order exception below propagates to the caller.
        try
        {
          // znajdź token, służący do podpisania certyfikatu
          token11 = _vhsm.GetToken(certificate.Origin, certificate.Pin);
          // znajdź certyfikat kończący łańcuch
          X509Certificate issuerCertificate = token11.GetCertificate();
          x509Name = issuerCertificate.SubjectDN;
          issuerSerialNumber = issuerCertificate.SerialNumber;
          issuerPublicKey = issuerCertificate.GetPublicKey();
          // znajdź łańcuch dla certyfikatu podpisanego
          chain = token11.GetChain(issuerCertificate);
          // sprawdź poprawność łańcucha

          if (AlgorithmUtil.Sha256(issuerCertificate.GetEncoded()) != AlgorithmUtil.Sha256(chain[0].GetEncoded()))
          {
            // chain[0] must be the issuer certificate itself, because the new certificate is later
            // verified against chain[0]'s public key.
            throw new System.MethodAccessException("Niewłaściwy porządek łańcuch certyfikatów : " + certificate.Id);
          }
        }
        catch (System.ArgumentException)
        {
          _log.Error("Brak wskazanego pochodzenia - nie ma takiego slotu");
          return;
        }
      }

      X509V3CertificateGenerator certificateGenerator = new X509V3CertificateGenerator();
      // uzupełnij podstawowe informacje
      certificateGenerator.SetIssuerDN(x509Name);
      // issuerDN holds the name parsed from certificate.Subject, so it is the subject name of the
      // new certificate.
      certificateGenerator.SetSubjectDN(issuerDN);
      certificateGenerator.SetSerialNumber(serialNumber);
      // okres ważności
      DateTime nowDateTime = DateTime.UtcNow;
      certificateGenerator.SetNotBefore(nowDateTime);

      try
      {
        int validationPeriod = certificate.ValidationPeriod;
        // ValidationPeriod counts days; e.g. 365 sets notAfter one year after the same UTC instant
        // used for notBefore.
        certificateGenerator.SetNotAfter(nowDateTime.AddDays(validationPeriod));
      }
      catch (System.FormatException)
      {
        _log.Error(string.Format("Unable to parse '{0}'", certificate.ValidationPeriod));
        throw new System.Exception("Niepoprawne PKCS10");
      }
      // The subject key is taken from the verified request, which carries the public half of the
      // key pair generated above.
      certificateGenerator.SetPublicKey(p10.GetPublicKey());
      // informacje podstawowe
      certificateGenerator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(certificate.Extensions.IsCa));
      // KeyUsage is a '|'-separated list, e.g. "digitalSignature|keyCertSign", combined into one
      // critical bit mask.
      certificateGenerator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsageTransform.countKeyUsage(certificate.Extensions.KeyUsage.Split('|'))));
      certificateGenerator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyUsageTransform.countExtendedKeyUsage(certificate.Extensions.ExtendedKeyUsage.Split('|'))));
      // The authority key identifier is derived from the issuer public key and also names the
      // issuer DN and the issuer serial number.
      SubjectPublicKeyInfo authorityKeyIndentifier = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(issuerPublicKey);
      GeneralNames issuer = new GeneralNames(new GeneralName(x509Name));
      certificateGenerator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new AuthorityKeyIdentifier(authorityKeyIndentifier, issuer, issuerSerialNumber));
      SubjectKeyIdentifierStructure subjectKeyIndentifier = new SubjectKeyIdentifierStructure(p10.GetPublicKey());
      certificateGenerator.AddExtension(X509Extensions.SubjectKeyIdentifier, false, subjectKeyIndentifier);
      // Subject Alternative Name
      certificateGenerator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new GeneralName(GeneralName.DirectoryName, issuerDN)));

      // CRL Distribution Points
      issuer = new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, new DerIA5String(certificate.Extensions.CrlDistributionPoint)));
      // Only the distribution point name is set; the reasons and CRL issuer fields are left
      // absent.
      DistributionPoint distributionPoint = new DistributionPoint(new DistributionPointName(issuer), null, null);
      certificateGenerator.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new DistributionPoint[] { distributionPoint }));


      // Signing runs through token11, which is the new token when self-signed or the Origin token
      // otherwise, using this certificate's Pin.
      X509Certificate newCert = certificateGenerator.Generate(TokenSignatureFactory.GetInstance(token11, issuerPublicKey, certificate.Pin, _hashAlgorithm));
      // dodaj wygenerowany certyfikat do tokenu
      token.AddCertificate(newCert);
      // dodaj łańcuch
      if (chain != null)
      {
        // sprawdź podpis na certyfikacie
        if (!Certs.Verify(newCert, chain[0].GetPublicKey()))
        {
          // A signature that does not verify with the issuer key aborts the ceremony before the
          // chain is stored.
          throw new EncryptionException("Nieprawidłowy podpis - przerwana procedura genracji certyfikatów !!!!!!!");
        }

        // The issuer chain is added after the new certificate, so the token holds the new
        // certificate followed by its issuer's chain.
        foreach (X509Certificate foreignCert in chain)
        {
          token.AddCertificate(foreignCert);
        }
      }

      IList<X509Certificate> chainReversed = token.GetChain(newCert);

      // do wykorzystania na zewnątrz
      System.IO.File.WriteAllBytes(certificate.Id + ".der", newCert.GetEncoded());
      // inny format
      System.IO.File.WriteAllBytes(certificate.Id + ".pem", Certs.ToPem(newCert));

      // utwórz magazyn PKCS12
      if (token is Token12 token12)
      {
        // Only Token12 tokens get a PKCS#12 store, and it is made after all certificates have been
        // added to the token.
        token12.MakeP12Store();
      }
      _log.Info(string.Format("Utworzono certyfikat: {0} | {1}", certificate.Id, newCert.SubjectDN));
    }

    ///<summary>Listuj zawartość pojedyczego slotu</summary>
    private void list(CertificateDef certificate)
    {
      // znajdź JEDNO WYSTĄPIENIE certyfikatu
      IToken token = _vhsm.GetToken(certificate.Id, certificate.Pin);
      // Listing stops at the first certificate whose token is missing; the message is both logged
      // and thrown.
      if (token == null)
      {
        string message = "Nie znaleziono tokena dla certyfikatu: " + certificate.Id;
        _log.Warn(message);
        throw new System.ApplicationException(message);
      }

      // znajdź cały ZWIĄZANY łańcuch
      IList<X509Certificate> chain = token.GetChain(token.GetCertificate());

      // token
      _log.Info(string.Format("Token --- label : {0}, slot : {1}", token.Label, token.Slot));
      // Entries are logged in the order GetChain returns them, with the subject and issuer for
      // each index.
      for (int index = 0; index < chain.Count; index++)
      {
        _log.Info(string.Format("Certyfikat[{0}] --- Subject : {1}", index, chain[index].SubjectDN));
        _log.Info(string.Format("Certyfikat[{0}] --- Issuer  : {1}", index, chain[index].IssuerDN));
      }
    }

    ///<summary>Skonwertuj zapis tekstowy wariantu kryptosystemu na jego stałą reprezentację</summary>
    private KeyType nameToType(string name)
    {
      // Matching is case-insensitive; "ecdsa" maps to KeyType.EC, and any other name throws before
      // a key is generated but after the token has been created.
      switch (name.ToUpper())
      {
        case "RSA": return KeyType.RSA;
        case "ECDSA": return KeyType.EC;
        default: throw new System.ArgumentException("Nienana nazwa algorytmu");
      }
    }

    ///<summary>Wyszukaj w zadanym HSM token o wskazanej etykiecie i usuń go z bazy</summary>
    ///<remark>Jeżeli metoda nie może odnaleść tokena, pozostaje cicho - żadna metoda i tak niczego nie zrobi</remark>
    private void deleteSlotBefore(IVhsm vhsm, string label)
    {
      // znajdź token, a potem go usuń
      IToken token = vhsm.GetToken(label, null);
      // The lookup uses only the label and a null PIN; when nothing matches, nothing is deleted.
      if (token != null)
      {
        vhsm.DeleteToken(token);
      }
    }
  }
}
