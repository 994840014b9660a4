/*
 * Signs a document with a certificate and key held on a hardware token. The constructor asks the
 * seals configuration for the token and certificate that match a selector, and fails if there is
 * no match. Signature passes the document to PASigner, which calls back into
 * RemoteSignatureHandler for the raw signature, so the token itself does the signing. The
 * signature parameters are chosen from the requested profile. A static constructor switches RSA
 * padding to PSS for both the token and PASigner before any instance is used.
 */
using System;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Logging;
using quavirio.common;
using quavirio.vhsm;
using quavirio.vhsm.Util;
using quavirio.websig.SB;
using quavirio.websig.SB.Pades;
using quavirio.websig.SB.Xades;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using pa.common;
using seal.QSealDto.Types;
using seal.QSealRole.Common;

namespace seal.QSealRole.Config
{
    public class SealSigner : ISealSigner
    {
        private readonly IToken _token;
        private readonly X509Certificate _cert;
        public X509Certificate Certificate => _cert;

        /// <summary>
        /// Runs once, before the type is first used. The padding settings are static, so they apply
        /// to the whole process and not only to signatures made by this class.
        /// </summary>
        static SealSigner()
        {
            IToken.RSA_SIGNATURE_PADDING = System.Security.Cryptography.RSASignaturePadding.Pss;
            PASigner.RSA_SIGNATURE_PADDING = "PSS";
        }

        public bool AllowSignByExpiredSeal {
            get;
            set;
        } = false;

        public SealSigner (ISealsConfig config, TokenSelector selector)
        {
            // FindSeal fills the readonly fields through its out parameters. It returns false when
            // no match is found and throws when one token holds several matching certificates.
            bool find = config.FindSeal(selector, out _token, out _cert);
            if (!find)
            {
                throw new System.Data.NoNullAllowedException("SealSigner. Nie znaleziono zasobów do wykonania pieczęci");
            }
        }

        public RemoteDocument Signature(RemoteDocument document, SignatureProfile profile,
            UserDescription user)
        {
            PASigner signer = new PASigner((bytes, s) => RemoteSignatureHandler(bytes, s));
            AdesSignatureParameters param = GenSignatureParameters(profile);

            // Profiles that have no parameter object fall back to the overload that takes only the
            // PEM certificate and SHA256.
            RemoteDocument signedDocument = param == null
                                      ? signer.Sign(document, Pem.ToPem(_cert), "SHA256")
                                      : signer.Sign(document, Pem.ToPem(_cert), param, user); 
            
            
            return signedDocument;
        }

        private byte[] RemoteSignatureHandler(byte[] toBeSigned, string hashAlgorithm)
        {
            if (_token == null)
            {
                throw new ArgumentNullException("Token p11 jest niezainicjowany"); 
            }

            var result = _token.Signature(toBeSigned, _cert.GetPublicKey(), new System.Security.Cryptography.HashAlgorithmName(hashAlgorithm));
            
            return result;
            
        }



        /// <summary>
        /// Proceduta szuka najlepszego pasującego certyfikatu w systemie
        /// </summary>
        /// <param name="selector"></param>
        /// <returns></returns>
        private X509Certificate MatchTokenCertificate(TokenSelector selector)
        {
            X509Name subject = selector.Subject != null ? new X509Name(selector.Subject) : null;
            byte[] xSerial = selector.Serial?.ToByteArray(true, true);
            var serial = selector.Serial != null ? new Org.BouncyCastle.Math.BigInteger(xSerial) : null;
            X509Name issuer = selector.Issuer != null ? new X509Name(selector.Issuer) : null;

            var certs = _token.GetCertificates(subject, serial, issuer);
            var now = DateTime.UtcNow;

            foreach (var correctCert in certs)
            {
                // && binds tighter than ||. So when AllowSignByExpiredSeal is true, the first
                // returned certificate is taken whatever its dates; otherwise now must lie
                // strictly between NotBefore and NotAfter.
                if (AllowSignByExpiredSeal || correctCert.NotBefore < now && now < correctCert.NotAfter)
                {
                    return correctCert;
                }
            }

            return null;
        }

        private AdesSignatureParameters GenSignatureParameters(SignatureProfile profile)
        {
            switch (profile)
            {
                case SignatureProfile.PAdES:
                    return new PadesSignatureParameters();

                case SignatureProfile.XAdES_Detached:
                    return new XadesDetachedParameters();
                case SignatureProfile.XAdES_Enveloped:
                    return new XadesEnvelopedParameters();
                case SignatureProfile.XAdES_Enveloping:
                    return new XadesEnvelopingParameters();
                default:
                    return null; //Zostanie wykonana domyślna wersja Pades
            }
        }
        
    }
}
