/*
 * Issues X.509 certificates and CRLs that the token signs. The constructor reads the token's
 * certificate as the issuer and copies a CRL URI from it. If that certificate is null, Sign makes
 * self-signed certificates whose issuer is the subject. Sign picks a profile through setCertType,
 * builds the extensions and then clears initiated. The public CRL methods feed the private
 * UpdateCrl, which carries over entries, adds an optional revocation and raises the CRL number.
 * Validity ties every period to the signer's own validity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using quavirio.vhsm.Store;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Misc;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;
using Org.BouncyCastle.X509.Store;

namespace quavirio.vhsm.Util
{
    public class SignFactory
    {
        /// <summary>
        /// These are bit masks OR-ed into the KeyUsage extension; the server mask adds KeyAgreement
        /// to the user bits.
        /// </summary>
        public static readonly int USER_KEY_USAGE = KeyUsage.DigitalSignature | KeyUsage.NonRepudiation |
                                                    KeyUsage.KeyEncipherment | KeyUsage.DataEncipherment;
        public static readonly int SERVER_KEY_USAGE = KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyEncipherment | KeyUsage.DataEncipherment | KeyUsage.KeyAgreement;
        public static readonly int CA_KEY_USAGE = KeyUsage.KeyCertSign | KeyUsage.CrlSign;

        public static readonly KeyPurposeID[] USER_EXT_KEY_USAGE =
        {
            KeyPurposeID.IdKPClientAuth,
            KeyPurposeID.IdKPCodeSigning,
            KeyPurposeID.IdKPEmailProtection,
            KeyPurposeID.IdKPIpsecUser
        };

        public static readonly KeyPurposeID[] SERVER_EXT_KEY_USAGE =
        {
            KeyPurposeID.IdKPServerAuth,
            KeyPurposeID.IdKPIpsecEndSystem,
            KeyPurposeID.IdKPIpsecTunnel
        };

        /// <summary>
        /// CA certificates get OCSP signing as their only extended key usage.
        /// </summary>
        public static readonly KeyPurposeID[] CA_EXT_KEY_USAGE =
        {
            KeyPurposeID.IdKPOcspSigning
        };

        /// <summary>
        /// The optional subject alternative names are not reset after Sign, so values set once
        /// apply to each later certificate too.
        /// </summary>
        public string Email { get; set; } = null;
        public string Dns { get; set; } = null;
        public X509Name AltName { get; set; } = null;
        private IToken _token11;
        /// <summary>
        /// A null value means self-signing mode for Sign. The CRL methods read its SubjectDN and
        /// need it non-null.
        /// </summary>
        private readonly X509Certificate signCert;
        private int keyUsageExtension;
        private const string configFileName = "pki.config";

        /// <summary>
        /// setCertType sets this flag, and an unknown type or each completed Sign clears it.
        /// </summary>
        private bool initiated = false;
        private bool isCA = false;
        /// <summary>
        /// Nothing here changes it from 0, so CA certificates get a path length constraint of 0.
        /// </summary>
        private int depthLen = 0;
        private KeyPurposeID[] extendedKeyUsageExtension = null;
        private string crlDistPoint = null;
        private int netscapeCertTypeExtension = 0;

        public SignFactory(IToken token)
        {
            _token11 = token;
            signCert = token.GetCertificate(null);
            crlDistPoint = null;

            if (signCert != null)
            {
                Asn1OctetString pointsExt = signCert.GetExtensionValue(X509Extensions.CrlDistributionPoints);
                if (pointsExt != null)
                {
                    CrlDistPoint points =
                        CrlDistPoint.GetInstance(X509ExtensionUtilities.FromExtensionValue(pointsExt));
                    DistributionPoint[] distributionPoints = points.GetDistributionPoints();

                    foreach (DistributionPoint dp in distributionPoints)
                    {
                        // Relative-name distribution points carry no URI general names, so they
                        // are skipped.
                        if (dp.DistributionPointName == null || dp.DistributionPointName.PointType != DistributionPointName.FullName)
                        {
                            continue;
                        }
                        GeneralNames gns =
                            GeneralNames.GetInstance(dp.DistributionPointName.Name);
                        foreach (var gn in gns.GetNames())
                        {
                            // When several URIs are present the last one wins, and it is the only
                            // one copied into issued certificates.
                            if (gn.TagNo == GeneralName.UniformResourceIdentifier)
                            {
                                crlDistPoint = gn.Name.ToString();
                            }
                        }
                    }
                }
            }
        }

        public X509Certificate Sign(X509Name subject, AsymmetricKeyParameter publicKey, CertType type,
            BigInteger nextIssuedSerial)
        {
            // Types without a profile, such as Crl, leave initiated false, so Sign throws for
            // them.
            setCertType(type);
            if (!initiated)
            {
                throw new Exception("Fabryka nie zainicjowana");
            }

            // Rebuilding the name from its string form gives the generator its own X509Name rather
            // than the caller's object.
            X509Name subjectName = new X509Name(subject.ToString());
            X509Name issuerDName = signCert == null ? subject : signCert.SubjectDN;

            // Other falls through to the default of 1 day. For example, User gives 365 days, and
            // Validity may still shorten that.
            int days = GetPeriodDays(type);
            Validity validity = new Validity(days, signCert);

            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            generator.SetSubjectDN(subjectName);
            generator.SetIssuerDN(issuerDName);
            generator.SetSerialNumber(nextIssuedSerial);
            generator.SetNotBefore(validity.NotBefore);
            generator.SetNotAfter(validity.NotAfter);
            generator.SetPublicKey(publicKey);
            // A negative depthLen marks an unlimited CA, zero or more sets a path length, and
            // non-CA certificates get cA false. The extension is critical.
            generator.AddExtension(X509Extensions.BasicConstraints, true,
                isCA
                    ? depthLen < 0
                        ? new BasicConstraints(true)
                        : new BasicConstraints(depthLen)
                    : new BasicConstraints(false));
            generator.AddExtension(X509Extensions.SubjectKeyIdentifier, false,
                new SubjectKeyIdentifierStructure(publicKey));
            // The AKI names the signer's key, issuer name and serial. A self-signed certificate
            // refers to its own key and to nextIssuedSerial.
            AsymmetricKeyParameter signKeyPublic = signCert?.GetPublicKey() ?? publicKey;
            SubjectPublicKeyInfo signPublicKeyInfo =
                SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(signKeyPublic);
            GeneralNames signGeneralNames = new GeneralNames(new GeneralName(issuerDName));

            generator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false,
                new AuthorityKeyIdentifier(signPublicKeyInfo, signGeneralNames,
                    signCert?.SerialNumber ?? nextIssuedSerial));
            generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(keyUsageExtension));

            if (extendedKeyUsageExtension != null)
            {
                generator.AddExtension(X509Extensions.ExtendedKeyUsage, false,
                    new ExtendedKeyUsage(extendedKeyUsageExtension));
            }

            // Entries go in the order email, DNS, directory name, and only for the values that are
            // set.
            if (Email != null || Dns != null || AltName != null)
            {
                List<GeneralName> altnameList = new List<GeneralName>(3);
                if (Email != null)
                {
                    altnameList.Add(new GeneralName(GeneralName.Rfc822Name, Email));
                }

                if (Dns != null)
                {
                    altnameList.Add(new GeneralName(GeneralName.DnsName, Dns));
                }

                if (AltName != null)
                {
                    altnameList.Add(new GeneralName(GeneralName.DirectoryName, AltName));
                }

                GeneralName[] altname = altnameList.ToArray();
                GeneralNames subjectAltName = new GeneralNames(altname);

                generator.AddExtension(X509Extensions.SubjectAlternativeName, false, subjectAltName);
            }

            // The CRL URI taken from the signer's certificate is passed on, so holders point to
            // the same list.
            if (crlDistPoint != null)
            {
                DistributionPoint distp = new DistributionPoint(
                    new DistributionPointName(new GeneralNames(
                        new GeneralName(GeneralName.UniformResourceIdentifier,
                            crlDistPoint))), null, null);
                DerSequence seq = new DerSequence(distp);
                generator.AddExtension(X509Extensions.CrlDistributionPoints, false, seq);
            }

            if (netscapeCertTypeExtension != 0)
            {
                generator.AddExtension(MiscObjectIdentifiers.NetscapeCertType, false,
                    new NetscapeCertType(netscapeCertTypeExtension));
            }


            // The token signs over SHA-256 with the signer certificate's key, or with its own
            // public key when there is no certificate.
            X509Certificate cert =
                generator.Generate(TokenSignatureFactory.GetInstance(_token11, signCert));
            initiated = false;
            return cert;
        }

        public X509Crl InitCrl()
        {
            // This starts an empty list with CRL number 1.
            return UpdateCrl(null, null);
        }

        public X509Crl RenewCrl(X509Crl crl)
        {
            return UpdateCrl(crl, null);
        }

        /// <summary>
        /// A null crl starts a new list numbered 1 with no entries. Otherwise the new list is
        /// numbered one above the old list's number, as in ClearCrl.
        /// </summary>
        public X509Crl UpdateCrl(X509Crl crl, BigInteger serialRevoced = null, int reason = -1)
        {
            if (crl == null)
            {
                // -1 marks that no serial is to be revoked, since only serials above zero are
                // added.
                return UpdateCrl(BigInteger.One.Negate(), 0, null, BigInteger.One);
            }
            else
            {
                // For example, an old list numbered 7 yields a new list numbered 8, holding the
                // old entries plus the optional revocation.
                BigInteger lastCrlNum = crlNumber(crl);
                return UpdateCrl(serialRevoced != null ? serialRevoced : BigInteger.One.Negate(), reason,
                    getCrlEntries(crl), lastCrlNum.Add(BigInteger.One));
            }
        }

        private X509Crl UpdateCrl(BigInteger serialRevoced, int reason, ISet<X509CrlEntry> entries,
            BigInteger nextCrlSerial)
        {
            X509V2CrlGenerator generator = new X509V2CrlGenerator();
            // The CRL issuer is the signing certificate's subject, as for certificates from Sign.
            generator.SetIssuerDN(signCert.SubjectDN);
            // The list is valid for 10 days, starting 2 hours before now, clamped to the signer's
            // validity.
            int days = GetPeriodDays(CertType.Crl);
            Validity validity = new Validity(days, signCert);
            generator.SetThisUpdate(validity.NotBefore);
            generator.SetNextUpdate(validity.NotAfter);
            if (entries != null)
            {
                foreach (X509CrlEntry extEntry in entries)
                {
                    // Each old entry is re-added with its serial, revocation date and the reason
                    // code read from its entry extension.
                    int extReason = DerEnumerated.GetInstance(X509ExtensionUtilities.FromExtensionValue(extEntry
                        .GetExtensionValue(X509Extensions.ReasonCode))).IntValueExact;
                    generator.AddCrlEntry(extEntry.SerialNumber, extEntry.RevocationDate, extReason);
                }
            }

            // The serial must be positive to be added. A negative reason defaults to
            // PrivilegeWithdrawn, and the revocation date is the local current time.
            if (serialRevoced.CompareTo(BigInteger.Zero) > 0)
            {
                if (reason < 0)
                {
                    reason = CrlReason.PrivilegeWithdrawn;
                }

                generator.AddCrlEntry(serialRevoced, DateTime.Now, reason);
            }

            generator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false,
                new AuthorityKeyIdentifierStructure(signCert));
            generator.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(nextCrlSerial));

            X509Crl crl = generator.Generate(TokenSignatureFactory.GetInstance(_token11, signCert));
            return crl;
        }

        public X509Crl ClearCrl(BigInteger serialCleared, X509Crl crl)
        {
            // The number rises even when no entry matches, so the list is reissued unchanged apart
            // from its number and dates.
            BigInteger nextCrlSerial = crlNumber(crl).Add(BigInteger.One);

            ISet<X509CrlEntry> entries = getCrlEntries(crl);
            foreach (X509CrlEntry entry in entries)
            {
                if (serialCleared.Equals(entry.SerialNumber))
                {
                    entries.Remove(entry);
                    // Breaking right after Remove matters: continuing to enumerate a HashSet after
                    // changing it throws.
                    break;
                }
            }

            return UpdateCrl(BigInteger.One.Negate(), -1, entries, nextCrlSerial);
        }

        private static BigInteger crlNumber(X509Crl crl)
        {
            // The CRL must carry a CRL number extension, read here as a non-negative integer.
            return DerInteger.GetInstance(X509ExtensionUtilities.FromExtensionValue(
                crl.GetExtensionValue(X509Extensions.CrlNumber))).PositiveValue;
        }

        private ISet<X509CrlEntry> getCrlEntries(X509Crl crl)
        {
            var revoked = crl.GetRevokedCertificates();

            // A list with no revoked certificates yields an empty, modifiable set, which ClearCrl
            // can then edit.
            return (revoked != null
                ? new HashSet<X509CrlEntry>(revoked.Cast<X509CrlEntry>())
                : new HashSet<X509CrlEntry>());
        }

        /// <summary>
        /// Sets the key usage profile; User and Other share a profile.
        /// </summary>
        private void setCertType(CertType certType)
        {
            switch (certType)
            {
                case CertType.User:
                case CertType.Other:
                {
                    isCA = false;
                    keyUsageExtension = USER_KEY_USAGE;
                    extendedKeyUsageExtension = USER_EXT_KEY_USAGE;
                    break;
                }
                case CertType.Server:
                {
                    isCA = false;
                    keyUsageExtension = SERVER_KEY_USAGE;
                    extendedKeyUsageExtension = SERVER_EXT_KEY_USAGE;
                    break;
                }
                case CertType.CA:
                {
                    isCA = true;
                    keyUsageExtension = CA_KEY_USAGE;
                    extendedKeyUsageExtension = CA_EXT_KEY_USAGE;
                    break;
                }
                default:
                {
                    initiated = false;
                    return;
                }
            }

            initiated = true;
        }

        /// <summary>
        /// The period starts 2 hours before the current Central European time and lasts the given
        /// number of days. It is then narrowed to fit inside the signer's validity. For example, at
        /// 12:00 CET a User period runs from 10:00 for 365 days. If the signer expires sooner,
        /// NotAfter becomes the signer's NotAfter.
        /// </summary>
        private class Validity
        {
            public DateTime NotBefore { get; }

            public DateTime NotAfter { get; }

            public Validity(int days, X509Certificate sigCert)
            {
                GregorianCalendar gregorianCalendar = new GregorianCalendar();
                DateTime centeralEuropeanTime = TimeZoneInfo.ConvertTime(DateTime.Now,
                    TimeZoneInfo.FindSystemTimeZoneById("Central European Standard Time"));
                NotBefore = gregorianCalendar.AddHours(centeralEuropeanTime, -2);
                NotAfter = gregorianCalendar.AddDays(NotBefore, days);
                if (sigCert != null)
                {
                    NotBefore = max(NotBefore, sigCert.NotBefore);
                    NotAfter = min(NotAfter, sigCert.NotAfter);
                }
            }

            private DateTime min(DateTime d1, DateTime d2)
            {
                // On equal values both helpers return d1, which is the same instant either way.
                return d1.CompareTo(d2) <= 0 ? d1 : d2;
            }

            private DateTime max(DateTime d1, DateTime d2)
            {
                return d1.CompareTo(d2) <= 0 ? d2 : d1;
            }
        }

        /// <summary>
        /// The periods are CA 3655 days, Server 725, User 365 and Crl 10, and any other type gets
        /// 1.
        /// </summary>
        private int GetPeriodDays(CertType type)
        {
            int days = 1;
            switch (type)
            {
                case CertType.CA:
                    days = 365 * 10 + 5;
                    break;
                case CertType.Server:
                    days = 365 * 2 - 5;
                    break;
                case CertType.User:
                    days = 365;
                    break;
                case CertType.Crl:
                    days = 10;
                    break;
            }

            return days;
        }
    }
}
