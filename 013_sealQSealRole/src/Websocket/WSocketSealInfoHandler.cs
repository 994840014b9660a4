/*
 * Answers the hub's request for information about connected seals. For every seal whose token
 * yields a certificate, it builds a CertWrap with the certificate's names, serial, validity dates
 * and SHA-256 hash. When the request asks for VERIFY, it adds a qualification and validation
 * report from DoCertificateValidation. Reports are cached per certificate, and the signature
 * handler looks them up under the same key. The reply, on success or failure, is sent to the hub
 * and also returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Logging;
using quavirio.common;
using quavirio.vhsm;
using quavirio.vhsm.Util;
using quavirio.websig.SB.Certs;
using obderex.dss;
using obderex.dss.Utils;
using seal.QSealDto;
using seal.QSealDto.Types;
using seal.QSealDto.Websocket;
using seal.QSealRole.Abstracts;
using seal.QSealRole.Cache;
using seal.QSealRole.Config;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X509.Qualified;
using Org.BouncyCastle.X509;
using wpe.access.report;
using WebSocket.Client.Common;

namespace seal.QSealRole.Websocket
{
    public class WSocketSealInfoHandler : BaseSealHandler<WSocketSealInfoCommand>
    {
        private static readonly BELLAREN.Infrastructure.Logging.ILogger Log = LogManager.Get("WSocketSealInfoHandler");
        public string HsmType { get; set; }

        private CertificateVerification _verifier = null;


        public override async Task<object> InvokeAsync(WSocketSealInfoCommand message, System.Collections.Generic.Dictionary<string, string> properties)
        {
            Common.Ensure.NotNull(nameof(message), message);

            // Function and the request Id are copied, so the reply carries the same Id as the
            // request.
            WebSocketMessage socketResponse =
                new WebSocketMessage() //inicjalizacja danych do zwrotu z metody
                {
                    Function = message.Message.Function,
                    Message = new MessageSignalR() //dane statusu zwróconych danych
                    {
                        Id = message.Message.Message.Id, 
                        Time = Now
                    },
                };

            try
            {
                // The payload comes as an untyped object, so it is turned back into text and
                // deserialized into the command.
                var input = Json.Deserialize<SealInfoCommand>(message.Message.Message.MessageR.ToString());

                Log.Info("Żądanie udostępnienia informacji o przyłączonych pieczęciach - websocket");

                var sealsCfg = await GetSealsCfg();
                List<CertWrap> wraps = new List<CertWrap>();

                // Seals without a token or certificate are skipped and do not appear in CertInfos,
                // but they remain in the serialized configuration.
                foreach (var seal in sealsCfg.Seals!)
                {
                    var cert = seal.Token?.GetCertificate();
                    if (cert == null)
                    {
                        continue;
                    }
                    
                    X509Name x500 = cert.SubjectDN;
                    // A subject with no CN gives a null Cn.
                    string cn = x500.GetValueList(X509Name.CN).Cast<string>().FirstOrDefault();
                    CertificateReport verify = null;
                    // Validation runs only when Info equals VERIFY in any letter case; any other
                    // value leaves verify null.
                    if (string.Equals(input.Info, "VERIFY", StringComparison.OrdinalIgnoreCase))
                    {
                        verify = await DoCertificateValidation(cert);
                    }
                    
                    // A leading "0" is added to the serial's hex text so that AllowHexSpecifier
                    // does not read a high first digit as a sign: "80" alone parses as -128, while
                    // "080" parses as 128.
                    var wrap = new CertWrap()
                    {
                        Issuer = cert.IssuerDN.ToString(),
                        Subject = x500.ToString(),
                        Cn = cn,
                        Serial = BigInteger.Parse("0" + cert.SerialNumber.ToString(16),
                                                  System.Globalization.NumberStyles.AllowHexSpecifier),
                        NotBefore = cert.NotBefore,
                        NotAfter = cert.NotAfter,
                        Hash = AlgorithmUtil.Sha256(cert.GetEncoded()),
                        Kwalifikacja = verify?.Qualified,
                        Walidacja = verify?.Validation ?? -1,
                        WalidacjaOpis = verify?.Indication,
                        Informacja = verify?.SubIndication
                    };

                    // Zastosowanie is 2 when the certificate type text contains SEAL in any case,
                    // 1 for any other reported type, and null when there is no report or no type.
                    if (verify?.CertType == null )
                    {
                        wrap.Zastosowanie = null;
                    }
                    else
                    {
                        wrap.Zastosowanie = verify.CertType.ToUpper().Contains("SEAL") 
                                                ? 2 
                                                : 1;
                    }
                    
                    
                    // Walidacja ends as -1 when no validation was requested, -2 when the report's
                    // Status is not SUCCESS, and otherwise the verifier's general result.
                    if(verify == null)
                    {
                        wrap.Informacja = "Nie zlecono walidacji certyfikatu";
                    } 
                    else if (verify.Status != "SUCCESS")
                    {
                        wrap.WalidacjaOpis = "Weryfikacja certyfikatu - nieudana. " + verify.Alert;
                        wrap.Walidacja = -2;
                    }

                    wraps.Add(wrap);
                }

                // PINs are cleared before the list is serialized so the reply holds no PIN values.
                // Token and IsOnline are left out by their JsonIgnore attributes.
                foreach (var sc in sealsCfg.Seals)
                {
                    sc.Pin = null;  //usuwanie zawartości pola z hasłem do tokena
                }

                string config = Json.Serialize(sealsCfg.Seals, false);
                // Braces become parentheses, so {"Label":"A"} turns into ("Label":"A") and the
                // text no longer reads as a JSON object.
                config = config?.Replace("{", "(").Replace("}", ")");

                socketResponse.Message.MessageR =
                    new SealInfoCommit()
                    {
                        Result = "SUCCESS", 
                        Comment = $"Znaleziono {wraps.Count} przyłączonych pieczęci" 
                        ,CertInfos = wraps, 
                        InfoType = config
                    };
            }
            catch (Exception e)
            {
                // Any failure while handling the request becomes a FAILURE reply whose comment
                // holds the message, the source and the full exception text.
                Log.Error("Błąd serwisu Info", e);
                socketResponse.Message.MessageR = new SealInfoCommit()
                {
                    Result = "FAILURE",
                    Comment = "1. " + e.Message + "| " + e.Source + "| " + e.ToString()
                };
            }


            // The reply is sent even on failure. ToHub swallows send errors, so the returned
            // commit does not show whether delivery worked.
            await WSocket.ToHub(socketResponse);
            return socketResponse.Message.MessageR;
        }

        /// <summary>
        /// Collects GetInfo from each token in list order; a null list throws.
        /// </summary>
        protected IList<ITokenInfo> ToTokenInfos(IList<IToken> tokens)
        {
            IList<ITokenInfo> result = new List<ITokenInfo>();
            foreach (var token in tokens)
            {
                result.Add(token.GetInfo());
            }

            return result;
        }

        protected override async Task<CertificateReport> DoCertificateValidation(X509Certificate cert)
        {
            // A cached report is returned as it is, which skips the downloads and the validation.
            CertificateReport cached = MemCache.GetItem(CacheConsts.IdCertyfikatu(cert)) as CertificateReport;
            if (cached != null)
            {
                return cached;
            }

            DssCertificate dss = new DssCertificate(null);
            string tsl = await dss.GetCountryTslUri("EU");
            IEnumerable<X509Certificate> trusted = await dss.GetCountryQcCaCertificatesX509("EU", DssCertificate.CertificatesRange.Valid);

            // The verifier and its trusted roots are created on the first cache miss for this
            // handler instance and then reused; roots fetched by later calls are not added.
            if (_verifier == null)
            {
                _verifier = new CertificateVerification();
                _verifier.AddTrustedRootCA(trusted);
            }

            _verifier.Validate(cert);
            int general = _verifier.GetGeneralResult();
            int detailed = _verifier.GetDetailedResult();

            IEnumerable<QCStatement> qcs = DssUtils.GetQCStatementsIdList(cert);
            QcStatementUtil qc = new QcStatementUtil(qcs);

            // Qualification and certificate type come from the certificate's QC statements and the
            // validation values from the verifier. Status is set to SUCCESS for every report built
            // here.
            CertificateReport report = new CertificateReport()
            {
                CertType = qc.GetQcType().ToString(),
                Qualified = qc.IsQualified(),
                Validation = _verifier.GeneralResult,
                Indication = _verifier.GeneralResultDescription,
                SubIndication = _verifier.DetailedResultDescription,
                Status = "SUCCESS"
            };

            MemCache.AddItem(CacheConsts.IdCertyfikatu(cert), report);
            return report;
        }
    }
}
