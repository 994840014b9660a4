/*
 * Translates '|'-separated usage names from the configuration into BouncyCastle values: key usage
 * names are OR-ed into one bit mask, and extended key usage names become an array of purpose IDs.
 * Names are matched case-insensitively, and unknown names are skipped without error.
 */
using System.Collections.Generic;

using Org.BouncyCastle.Asn1.X509;

namespace quavirio.vhsm.Setup
{
  public class KeyUsageTransform
  {
    public static int countKeyUsage(string[] values)
    {
      // -1 marks that no name has matched yet; it is also the result when none match, e.g. for an
      // empty or misspelled list.
      int result = -1;
      foreach (string str in values)
      {
        int keyUsage = translateKeyUsage(str);
        if (keyUsage > -1)
        {
          // Each recognised bit is OR-ed in, e.g. "digitalSignature|keyCertSign" gives 128 | 4 =
          // 132.
          result = result == -1 ? keyUsage : (result |= keyUsage);
        }
      }
      return result;
    }

    public static KeyPurposeID[] countExtendedKeyUsage(string[] values)
    {
      List<KeyPurposeID> result = new List<KeyPurposeID>();
      foreach (string s in values)
      {
        // Unknown names come back as null and are dropped, so "serverAuth|foo" yields a single
        // purpose.
        KeyPurposeID extendedKey = translateExtendedKeyUsage(s);
        if (extendedKey != null)
        {
          result.Add(extendedKey);
        }
      }
      return result.ToArray();
    }

    private static int translateKeyUsage(string value)
    {
      // Lower-casing lets "KeyCertSign" and "keycertsign" both match.
      switch (value.ToLower())
      {
        case "digitalsignature":
          return KeyUsage.DigitalSignature;
        case "nonrepudiation":
          return KeyUsage.NonRepudiation;
        case "keyencipherment":
          return KeyUsage.KeyEncipherment;
        case "dataencipherment":
          return KeyUsage.DataEncipherment;
        case "keyagreement":
          return KeyUsage.KeyAgreement;
        case "keycertsign":
          return KeyUsage.KeyCertSign;
        case "crlsign":
          return KeyUsage.CrlSign;
        case "encipheronly":
          return KeyUsage.EncipherOnly;
        case "decipheronly":
          return KeyUsage.DecipherOnly;
        default:
          return -1;
      }
    }

    private static KeyPurposeID translateExtendedKeyUsage(string value)
    {
      switch (value.ToLower())
      {
        case "serverauth":
          return KeyPurposeID.IdKPServerAuth;
        case "clientauth":
          return KeyPurposeID.IdKPClientAuth;
        case "codesigning":
          return KeyPurposeID.IdKPCodeSigning;
        case "emailprotection":
          return KeyPurposeID.IdKPEmailProtection;
        case "timestamping":
          return KeyPurposeID.IdKPTimeStamping;
        case "ocspsigning":
          return KeyPurposeID.IdKPOcspSigning;
        default:
          return null;
      }
    }
  }
}
