using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Eltatra.Pdf
{
    /// <summary>
    /// Signs a PDF file with the key and chain of Cert, showing the signature on the first page
    /// (the signature page) as the arguments' display sets it.
    /// </summary>
    public class PdfSignatureMaker
    {
        public SimpleCert Cert { get; set; }

        /// <summary>
        /// Writes the signed copy of the file beside it and returns its path.
        /// </summary>
        public string Sign(string fileName, PdfSignatureArgs args)
        {
            string output = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + ".signed.pdf");

            var reader = new PdfReader(fileName);
            using (var os = new FileStream(output, FileMode.Create))
            {
                PdfStamper stamper = PdfStamper.CreateSignature(reader, os, '\0');
                stamper.XmpMetadata = args.GetStreamedArgs();

                PdfSignatureAppearance appearance = stamper.SignatureAppearance;
                appearance.SetCrypto(Cert.Akp, Cert.Chain, null, PdfSignatureAppearance.WincerSigned);
                appearance.Reason = args.Reason;
                appearance.Contact = args.Contact;
                appearance.Location = args.Locality;

                SignatureDisplay display = args.Display;
                appearance.Image = Image.GetInstance(display.Background.File.FullName);
                appearance.SetVisibleSignature(new Rectangle(display.Location.X, display.Location.Y,
                    display.Location.X + display.Size.Width, display.Location.Y + display.Size.Height), 1, null);

                stamper.Close();
            }
            reader.Close();

            return output;
        }
    }
}
