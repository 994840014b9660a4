// Stands in for nsoftware.SecureBlackbox.Pdfsigner from the commercial library SecureBlackbox (not to be
// had): the PAdES signer 003 PadesToBeSigned drives. Only the members that caller uses. Signing is a
// licensed operation: SignExternal refuses it (LicenseException) before any document is read, so the
// events are never raised and OutputBytes stays empty. The settings before it are kept as given.
using System;
using System.IO;

namespace nsoftware.SecureBlackbox
{
    public class Pdfsigner
    {
        private readonly ComponentConfig _config = new ComponentConfig();

        public string RuntimeLicense { get; set; }

        public bool IgnoreChainValidationErrors { get; set; }

        public ExternalCrypto ExternalCrypto { get; } = new ExternalCrypto();

        public event EventHandler<PdfsignerPreRenderWidgetEventArgs> OnPreRenderWidget;

        public event EventHandler<PdfsignerDocumentLoadedEventArgs> OnDocumentLoaded;

        public event EventHandler<PdfsignerExternalSignEventArgs> OnExternalSign;

        /// <summary>
        /// The signature profile, e.g. PAdES.BASELINE-B
        /// </summary>
        public string Profile { get; set; }

        public PdfNewSignature NewSignature { get; } = new PdfNewSignature();

        public PdfWidget Widget { get; } = new PdfWidget();

        public Certificate SigningCertificate { get; set; }

        public CertificateList TrustedCertificates { get; set; } = new CertificateList();

        public Stream InputStream { get; set; }

        /// <summary>
        /// The index of the empty signature field to sign, -1 for a new field
        /// </summary>
        public int EmptyFieldIndex { get; set; } = -1;

        public byte[] OutputBytes { get; private set; }

        public string Config(string configurationString)
        {
            return _config.Config(configurationString);
        }

        public void AddWidgetText(string text, int x, int y, string fontSize)
        {
            Widget.Texts.Add((text, x, y, fontSize));
        }

        /// <summary>
        /// Signs with the signature value from OnExternalSign. Licensed: refused.
        /// </summary>
        public void SignExternal()
        {
            Licensing.Refuse(nameof(Pdfsigner), RuntimeLicense);
        }
    }

    /// <summary>
    /// The settings of the signature to be made
    /// </summary>
    public class PdfNewSignature
    {
        public string HashAlgorithm { get; set; }

        public string Reason { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }

    /// <summary>
    /// The look of the signature widget
    /// </summary>
    public class PdfWidget
    {
        public bool Invisible { get; set; }

        public bool IgnoreExistingAppearance { get; set; }

        public bool HideDefaultText { get; set; }

        public byte[] BackgroundData { get; set; }

        public PDFWidgetImageTypes BackgroundImageType { get; set; }

        public PDFWidgetBackgroundStyles BackgroundStyle { get; set; }

        public int BackgroundImageWidth { get; set; }

        public int BackgroundImageHeight { get; set; }

        public string BackgroundWidth { get; set; }

        public string BackgroundHeight { get; set; }

        public string BackgroundPosition { get; set; }

        public string CustomBackgroundContentStream { get; set; }

        public string AlgorithmCaption { get; set; }

        public string AlgorithmInfo { get; set; }

        public string SignerCaption { get; set; }

        public string Header { get; set; }

        public string SignerInfo { get; set; }

        /// <summary>
        /// Lines added with Pdfsigner.AddWidgetText
        /// </summary>
        internal System.Collections.Generic.List<(string Text, int X, int Y, string FontSize)> Texts { get; } = new();
    }

    public enum PDFWidgetImageTypes
    {
        pwitJPEG
    }

    public enum PDFWidgetBackgroundStyles
    {
        pwbsCustom
    }

    public class PdfsignerExternalSignEventArgs : EventArgs
    {
        /// <summary>
        /// The data to be signed, in hex
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// The hash algorithm, e.g. SHA256
        /// </summary>
        public string HashAlgorithm { get; set; }

        /// <summary>
        /// The signature value, in hex
        /// </summary>
        public string SignedData { get; set; }
    }

    public class PdfsignerPreRenderWidgetEventArgs : EventArgs
    {
    }

    public class PdfsignerDocumentLoadedEventArgs : EventArgs
    {
    }
}
