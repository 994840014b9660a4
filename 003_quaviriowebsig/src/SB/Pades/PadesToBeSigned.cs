/*
 * Signs PDF documents through SecureBlackbox's Pdfsigner using external signing. Build calls
 * SignExternal, the library raises OnExternalSign with the data to sign, and signingHandler passes
 * that data to the RemoteSignatureHandler and returns the signature. While the document loads,
 * loaderHandler picks the first empty signature field, if there is one, and records its size.
 * Before the widget renders, widgetHandler styles it with a background logo and with text built
 * from the signing certificate's subject and the personal data. The Add methods only set signer
 * properties, so they take effect only if called before Build.
 */
using quavirio.common;
using Org.BouncyCastle.Utilities.Encoders;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using quavirio.vhsm.Util;
using nsoftware.SecureBlackbox;
using pa.common;
using Json = quavirio.vhsm.Util.Json;
using quavirio.websig.Utils;

namespace quavirio.websig.SB.Pades
{
    public class PadesToBeSigned : AdesToBeSigned
    {
        private Pdfsigner _signer;

        private RemoteSignatureHandler _remoteSignatureHandler;

        private byte[] _logo;

        /// <summary>
        /// Height and width of the first empty signature field, read in loaderHandler; both stay 0
        /// when the PDF has no empty field.
        /// </summary>
        private int _hightEmptyField = 0;
        private int _widthEmptyField = 0;

        public RemoteSignatureHandler RemoteSignature { get => _remoteSignatureHandler; set => _remoteSignatureHandler = value; }
        /// <summary>
        /// Copied from ForceWidget; keeps the widget visible even when no empty field exists.
        /// </summary>
        private bool _isWidget = false;

        /// <summary>
        /// External hash calculation makes the signer hand its data to OnExternalSign rather than
        /// sign locally, and chain-validation errors are ignored so that signing proceeds
        /// regardless.
        /// </summary>
        public PadesToBeSigned(RemoteSignatureHandler handler)
        {
            _signer = new Pdfsigner();
            _signer.RuntimeLicense = SBLicense.TheLicense;
            _signer.IgnoreChainValidationErrors = true;
            _signer.ExternalCrypto.ExternalHashCalculation = true;
            _remoteSignatureHandler = handler;

            _signer.OnPreRenderWidget += widgetHandler;
            _signer.OnDocumentLoaded += loaderHandler;
            _signer.OnExternalSign += signingHandler;
        }
        /// <summary>
        /// Rejects parameters that are not PadesSignatureParameters with ArgumentException; a null
        /// BackgroundLogo falls back to Settings.Logo, and otherwise the base64 text is decoded.
        /// </summary>
        public AdesToBeSigned AddParameters(AdesSignatureParameters parameters)
        {
            PadesSignatureParameters pades = parameters as PadesSignatureParameters ?? throw new ArgumentException("Wymagany typ to PadesSignatureParameters");
            _signer.Profile = pades.Profile;
            _signer.NewSignature.HashAlgorithm = pades.HashAlgorithm;
            _isWidget = pades.ForceWidget;
            _logo = pades.BackgroundLogo == null ? Settings.Logo : Base64.Decode(pades.BackgroundLogo);
            return this;
        }

        public AdesToBeSigned AddSigningCertificate(Certificate certificate)
        {
            _signer.SigningCertificate = certificate;
            return this;
        }

        public AdesToBeSigned AddTrustedChain(CertificateList chain)
        {
            _signer.TrustedCertificates = chain;
            return this;
        }

        /// <summary>
        /// Url takes precedence over BytesBase64; when there is no Url, the base64 text is decoded
        /// into an in-memory stream.
        /// </summary>
        public AdesToBeSigned AddDocument(RemoteDocument document)
        {
            if (document.Url != null)
                _signer.InputStream = FileUtils.Url2Stream(document.Url);
            else
                _signer.InputStream = new MemoryStream(Convert.FromBase64String(document.BytesBase64));
            return this;
        }

        /// <summary>
        /// Reason carries the JSON so that widgetHandler can read it back during Build.
        /// </summary>
        public AdesToBeSigned AddPersonalData(UserDescription personal)
        {
            _signer.NewSignature.Reason = Json.Serialize(personal, false);
            return this;
        }

        public byte[] Build()
        {
            // Applied just before SignExternal so that it is in place for this signature.
            if (PASigner.RSA_SIGNATURE_PADDING == "PSS")
            {
                _signer.Config("UsePSS=true");
            }
            _signer.SignExternal();
            byte[] result = _signer.OutputBytes;
            return result;
        }

        /// <summary>
        /// The library passes the data to sign as hex text; it is decoded for the remote handler,
        /// and the returned signature is encoded back to hex.
        /// </summary>
        private void signingHandler(object sender, PdfsignerExternalSignEventArgs args)
        {
            byte[] data = quavirio.common.Tools.FromHex(args.Data);
            byte[] signed = _remoteSignatureHandler(data, args.HashAlgorithm);
            args.SignedData = quavirio.common.Tools.ToHex(signed);
        }

        /// <summary>
        /// Styles the widget only when Reason deserializes to a non-null value; otherwise the
        /// library defaults stay.
        /// </summary>
        private void widgetHandler(object sender, PdfsignerPreRenderWidgetEventArgs args)
        {
            UserDescription? personal = Json.Deserialize<UserDescription>(_signer.NewSignature.Reason);
            if (personal != null)
            {
                // The widget is invisible only when no empty field was selected and the widget is
                // not forced.
                _signer.Widget.Invisible = _signer.EmptyFieldIndex < 0 && ! _isWidget;
                _signer.Widget.IgnoreExistingAppearance = true;
                _signer.Widget.BackgroundData = _logo;
                _signer.Widget.BackgroundImageType = PDFWidgetImageTypes.pwitJPEG;
                _signer.Widget.BackgroundStyle = PDFWidgetBackgroundStyles.pwbsCustom;
                _signer.Widget.BackgroundImageWidth = Settings.X;
                _signer.Widget.BackgroundImageHeight = Settings.Y;
                // The background size is 1.4 times the empty field: a 100 by 40 field gives "140"
                // and "56", and with no empty field both are "0".
                float w = _widthEmptyField * 1.4f;
                float h = _hightEmptyField * 1.4f;
                _signer.Widget.BackgroundWidth = w.ToString();
                _signer.Widget.BackgroundHeight = h.ToString();
                CustomText(personal);
            }
        }

        /// <summary>
        /// Reads the library's count of empty signature fields. When there is at least one, the
        /// signature goes into field 0, and that field's height and width are kept for the widget.
        /// int.Parse throws FormatException if a returned value is not a number.
        /// </summary>
        private void loaderHandler(object sender, PdfsignerDocumentLoadedEventArgs args)
        {
            string countConfigValue = ((Pdfsigner)sender).Config("EmptySignatureFieldCount");
            int count = int.Parse(countConfigValue);
            if (count>0)
            {
                _signer.EmptyFieldIndex = 0;
                countConfigValue = ((Pdfsigner)sender).Config("EmptySignatureFieldHeight[0]");
                _hightEmptyField = int.Parse(countConfigValue);
                countConfigValue = ((Pdfsigner)sender).Config("EmptySignatureFieldWidth[0]");
                _widthEmptyField = int.Parse(countConfigValue);
            }
        }

        private string WrapText(string text, int lineLen = 20)
        {
            StringBuilder res = new StringBuilder();
            string[] lines = (from Match m in Regex.Matches(text, string.Format("\\s*(.{{1,{0}}})(?=\\s|$)", lineLen)) select m.Groups[1].Value).ToArray();
            for (int i = 0; i < lines.Length; i++)
            {
                res.Append(lines[i]);
                if(i < lines.Length -1)
                    res.Append("\r\n");
            }
            return res.ToString();
        }
        /// <summary>
        /// Returns chunks of up to lineLen characters, each ending at whitespace or at the end of
        /// the text, with its leading whitespace dropped: "ab cd ef" with lineLen 5 gives "ab cd"
        /// and "ef".
        /// </summary>
        private string[] WrapText2(string text, int lineLen = 20)
        {
            string[] lines = (from Match m in Regex.Matches(text, string.Format("\\s*(.{{1,{0}}})(?=\\s|$)", lineLen)) select m.Groups[1].Value).ToArray();
            return lines;
        }

        private void CustomBackground()
        {
            _signer.NewSignature.Width = 50;
            _signer.NewSignature.Height = 50;
            _signer.Widget.CustomBackgroundContentStream = $"0.9 0.5 0.5 rg\r\n0 i\r\n0 0 {_signer.NewSignature.Width.ToString()} {_signer.NewSignature.Height.ToString()} re\r\nf\r\n0.83 0.9 0.9 rg\r\n2 2 {(_signer.NewSignature.Width - 4).ToString()} {(_signer.NewSignature.Height - 4).ToString()} re\r\nf\r\n";

        }
        /// <summary>
        /// Blanks the default captions, then draws at most the first three 20-character chunks of
        /// the subject text with size argument "5". It then adds personal.Imie and
        /// personal.Nazwisko, joined by a space, with the smaller size "4".
        /// </summary>
        private void CustomText(UserDescription personal)
        {
            _signer.Widget.HideDefaultText = false;
            _signer.Widget.AlgorithmCaption = string.Empty;
            _signer.Widget.AlgorithmInfo = string.Empty;
            _signer.Widget.SignerCaption = string.Empty;
            _signer.Widget.Header = string.Empty;
            _signer.Widget.SignerInfo = string.Empty;
            _signer.Config("DateFontSize=3");
            string s = _signer.SigningCertificate.Subject + " " + _signer.SigningCertificate.Subject;
            string[] lines = WrapText2(s, 20);
            if(lines.Length > 0)
                _signer.AddWidgetText(lines[0] ?? "", 0, 35, "5");
            if (lines.Length > 1)
                _signer.AddWidgetText(lines[1] ?? "", 0, 30, "5");
            if (lines.Length > 2)
                _signer.AddWidgetText(lines[2] ?? "", 0, 25, "5");
            _signer.AddWidgetText(personal.Imie + " " + personal.Nazwisko, 0, 20, "4");
        }

        private void CustomText2(UserDescription personal)
        {
            _signer.Widget.AlgorithmCaption = "";
            _signer.Widget.SignerCaption = WrapText(_signer.SigningCertificate.Subject, 20) ?? "";
            _signer.Widget.Header = "";
            _signer.Widget.SignerInfo = personal.Imie + " " + personal.Nazwisko;
            _signer.Widget.AlgorithmCaption = null;
            _signer.Widget.AlgorithmInfo = null;
        }

        private void MovedBackground()
        {
            _signer.NewSignature.Width = 2 * _widthEmptyField;
            _signer.NewSignature.Height = 2 * _hightEmptyField;
            _signer.Widget.BackgroundPosition = $"{_widthEmptyField} 0";
        }


    }
}
