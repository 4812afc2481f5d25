/*
 * Builds a one-page PDF with PdfMaker from an object graph and signs it with a test certificate.
 * Then it checks that DocumentService accepts the signed file but not the unsigned or altered one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Eltatra.Pdf;
using Eltatra.Service;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Spring.Core.IO;
using Spring.Objects;
using Xunit;

namespace Eltatra.Tests
{
    public class PdfSigningTests
    {
        // Data/signer.p12: openssl req -x509 -newkey rsa:2048 -nodes -days 7300 -subj "/CN=Eltatra Test Signer"
        // then openssl pkcs12 -export -passout pass:test
        private static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <summary>
        /// Writes the string property named by Select of the current data object as a paragraph;
        /// here it prints each unit's name.
        /// </summary>
        private class NameWriter : ElementWriter
        {
            public override IElement GetElement(IElement element, ObjectWrapper data)
            {
                return new Paragraph((string)data.GetPropertyValue(Select));
            }
        }

        [Fact]
        public void ReportIsMadeSignedAndVerified()
        {
            var output = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            var args = new PdfSignatureArgs
            {
                Author = "Agency", Title = "Emissions Report", Subject = "2012", Producer = "Eltatra", Creator = "Eltatra",
                Reason = "Submission", Contact = "agency@example.org", Locality = "Here", Other = new Dictionary<string, string>(),
                Display = new SignatureDisplay { Background = new FileSystemResource(Path.Combine(DataDir, "signature.png")) }
            };
            args.Init();
            // With Select "Units" and a sub-writer on "Name", the page ends up with "Boiler 7", as
            // checked below.
            var repeater = new RepeaterWriter { Select = "Units" };
            repeater.SubElements.Add(new NameWriter { Select = "Name" });
            var maker = new PdfMaker
            {
                Output = output, SignatureArgs = args, DeleteTempFiles = true, Elements = new List<ElementWriter> { repeater },
                SignatureMaker = new PdfSignatureMaker { Cert = new SimpleCert(new FileSystemResource(Path.Combine(DataDir, "signer.p12")), "test") }
            };
            maker.Init();

            var report = maker.Make(new ObjectWrapper(new { Units = new[] { new { Name = "Boiler 7" } } }));
            var reader = new PdfReader(report);
            Assert.Equal(1, reader.NumberOfPages);
            // Page text sits in the content stream as a PDF string literal, so the name appears in
            // parentheses.
            Assert.Contains("(Boiler 7)", Encoding.ASCII.GetString(reader.GetPageContent(1)));

            var signed = maker.Sign(report, new Dictionary<string, string> { { "Signed by", "Tester" } });
            Assert.Equal(2, new PdfReader(signed).NumberOfPages);
            // Signing yields two pages, and with DeleteTempFiles set the output folder is left
            // empty.
            Assert.Empty(output.GetFiles());

            var service = new DocumentService { PdfMaker = maker };
            Assert.True(service.VerifyPdfSignature(signed));
            Assert.False(service.VerifyPdfSignature(report));
            // Flipping the lowest bit of byte 10 alters the file, and the signature no longer
            // verifies.
            signed[10] ^= 1;
            Assert.False(service.VerifyPdfSignature(signed));
        }
    }
}
