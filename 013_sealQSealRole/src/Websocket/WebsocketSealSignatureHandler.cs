/*
 * Carries out a hub request to seal a document. The request is deserialized from the message
 * payload, a SealSigner is built for the requested selector, and the document is signed in the
 * requested format. The signer certificate's validity is then looked up in the report cache that
 * the info handler fills. Success and each handled failure produce a SealSignatureCommit, which is
 * serialized to JSON and sent back to the hub under the request's Id.
 */
using System;
using s = WebSocket.Client.Common;
using BELLAREN.Infrastructure.Logging;
using seal.QSealDto;
using seal.QSealDto.Types;
using seal.QSealDto.Websocket;
using seal.QSealRole.Abstracts;
using seal.QSealRole.Common;
using seal.QSealRole.Config;
using quavirio.vhsm;
using quavirio.vhsm.Util;
using wpe.access.report;
using System.Threading.Tasks;
using Org.BouncyCastle.X509;
using seal.QSealRole.Cache;

namespace seal.QSealRole.Websocket
{
    public class WebsocketSealSignatureHandler : BaseSealHandler<WSocketSealSignatureCommand>
    {

        private static readonly ILogger Log = LogManager.Get("WebsocketSealSignatureHandler");



        public override async Task<object> InvokeAsync(WSocketSealSignatureCommand message, System.Collections.Generic.Dictionary<string, string> properties)
        {
            // A null message throws here, outside the try, so no reply is sent for it.
            Ensure.NotNull(nameof(message), message);

            s.WebSocketMessage socketResponse = new s.WebSocketMessage()
            {
                Function = message.Message.Function,
                Command = message.Message.Command,
                Message = new s.MessageSignalR()
                {
                    Id = message.Message.Message.Id,
                    Time = Now
                },

            };
            SealSignatureCommit commit;
            try
            {
                SealSignatureCommand input = Json.Deserialize<SealSignatureCommand>(message.Message.Message.MessageR.ToString());
            

                Log.Debug($"Wpłynęło żądanie wykonania pieczęci {input.Selector}");

                ISealsConfig tokensConfig = await GetSealsCfg();
                if (tokensConfig == null)
                {
                    return await Reply(socketResponse, new SealSignatureCommit()
                               { 
                                   Result = "FAILURE",
                                   Comment = "Nie podłączono pieczęci"
                               });
                }
            
                SealSigner signer;

                try
                {
                    // Construction fails when no token holds a matching certificate or when one
                    // token holds several. Either case becomes a FAILURE reply carrying the
                    // exception message.
                    signer = new SealSigner(tokensConfig, input.Selector);
                }
                catch (Exception e)
                {
                    Log.Error(e.ToString());

                    return await Reply(socketResponse, new SealSignatureCommit()
                               {
                                   Result = "FAILURE",
                                   Comment = e.Message
                               });
                }
            
                // SignatureFormat is cast to the profile enum by its numeric value; values that
                // have no parameter object are signed with SealSigner's default overload.
                var signedDocument = signer.Signature(input.Document, (Config.SignatureProfile)input.SignatureFormat, input.User);
                // A report exists only if this certificate was validated earlier, for example by
                // an info request with VERIFY. Without one, the certificate is reported invalid
                // and no reason is given.
                CertificateReport status = MemCache.GetItem(CacheConsts.IdCertyfikatu(signer.Certificate)) as CertificateReport;
            
                commit = new SealSignatureCommit()
                                 { 
                                     Result = "SUCCESS",
                                     SignedDocument = signedDocument, 
                                     SignerCertStatus = new CertificateStatus() 
                                                            {
                                                                Selector = input.Selector,
                                                                IsValid = StatusOfCertificate(status)
                                                            }
                                 };
                // A valid certificate gets its remaining lifetime. An invalid one that has a
                // report gets a reason in the form "Indication (SubIndication)".
                if (commit.SignerCertStatus.IsValid) {
                    commit.SignerCertStatus.TimeToExpireMs = TimeLeft (signer.Certificate);
                } else if (status != null)
                {
                    commit.SignerCertStatus.ReasonInvalidity = status.Indication + " (" + status.SubIndication + ")";
                }

            }
            catch (Exception e)
            {
                // Any failure while sealing (e.g. the signing library's licence refusal) is
                // replied to the hub, as the SealSigner failure above.
                Log.Error(e.ToString());
                return await Reply(socketResponse, new SealSignatureCommit()
                           {
                               Result = "FAILURE",
                               Comment = e.Message
                           });
            }

            Log.Debug("Wykonano poprawną pieczęć dla dokumentu id: " + message.Message.Message.Id + ".");

            // On success, MessageR holds the JSON text of the commit rather than the object
            // itself.
            socketResponse.Message.MessageR = Json.Serialize(commit, false);

            await WSocket.ToHub(socketResponse);

            Log.Debug("Wysłano odpowiedź przez Websocket id : " + socketResponse.Message.Id);

            return commit;

        }

        /// <summary>
        /// Sends the commit to the hub as the JSON text of the reply's MessageR.
        /// </summary>
        private static async Task<SealSignatureCommit> Reply(s.WebSocketMessage socketResponse, SealSignatureCommit commit)
        {
            socketResponse.Message.MessageR = Json.Serialize(commit, false);
            await WSocket.ToHub(socketResponse);
            return commit;
        }

        /// <summary>
        /// Only a report with Validation 0 counts as valid; a missing report gives null, which is
        /// not equal to 0.
        /// </summary>
        private bool StatusOfCertificate(CertificateReport report)
        {
            return report?.Validation == 0;
        }


        /// <summary>
        /// Milliseconds until NotAfter: two days left gives 172800000, and an already expired
        /// certificate gives -1.
        /// </summary>
        private long TimeLeft(X509Certificate cert)
        {
            var to = cert.NotAfter;
            var now = DateTime.UtcNow; // UTC, as the certificate's NotAfter

            if (to > now)
            {
                return Convert.ToInt64((to - now).TotalMilliseconds);
            }
            return -1;
        }

    }

    
}
