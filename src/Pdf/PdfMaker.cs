/*
 * Produces PDF bytes by writing through iTextSharp to uniquely named temporary files in the Output
 * directory and reading each finished file back. One Make overload renders an HTML string; the
 * other opens a landscape Letter document and lets each configured ElementWriter add content from
 * a wrapped data object. Sign writes existing PDF bytes to disk and builds a cover page of
 * key/value pairs. It then copies the cover and the content into one new file and hands that path
 * to SignatureMaker, whose output file is read and returned. Init validates the Output directory
 * and writer list that these methods rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Spring.Core.IO;
using Spring.Objects;
using log4net;

namespace Eltatra.Pdf
{
    public class PdfMaker
    {
        internal static ILog LOG = LogManager.GetLogger(typeof(PdfMaker));

        /// <summary>
        /// Shared fonts for cover-page text: bold 10-point labels, normal 10-point values and a
        /// 14-point bold heading.
        /// </summary>
        private static readonly Font COVER_PAGE_LABEL_FONT = new Font(Font.TIMES_ROMAN, 10, Font.BOLD);
        private static readonly Font COVER_PAGE_VALUE_FONT = new Font(Font.TIMES_ROMAN, 10, Font.NORMAL);
        private static readonly Font COVER_PAGE_HD_FONT = new Font(Font.TIMES_ROMAN, 14, Font.BOLD);

        public X509Certificate[] Chain;

        /// <summary>
        /// Every temporary file is created here; GetTempFilePath joins this directory with a fresh
        /// GUID-based name.
        /// </summary>
        public DirectoryInfo Output { get; set; }
        /// <summary>
        /// Applied in list order by Make(ObjectWrapper); Init rejects a null or empty list.
        /// </summary>
        public IList<ElementWriter> Elements { get; set; }
        public PdfSignatureMaker SignatureMaker { get; set; }
        /// <summary>
        /// Supplies Title, Author and Creator metadata to Make(ObjectWrapper) and to the cover
        /// page, and is passed unchanged to SignatureMaker.
        /// </summary>
        public PdfSignatureArgs SignatureArgs { get; set; }
        
        /// <summary>
        /// Flag indicating whether temporary files should be deleted after makin
        /// </summary>
        public bool DeleteTempFiles { get; set; }

        /// <summary>
        /// Stops at the first failed check: null Output, a directory that does not exist, or a null
        /// or empty Elements list, the last also reported as ArgumentNullException.
        /// </summary>
        public void Init()
        {
            if (this.Output == null)
            {
                throw new ArgumentNullException("Output");
            }

            if (!this.Output.Exists)
            {
                throw new DirectoryNotFoundException(this.Output.FullName);
            }

            if (this.Elements == null || this.Elements.Count < 1)
            {
                throw new ArgumentNullException("Elements");
            }
        }
        /// <summary>
        /// Make a simple pdf document using HTML
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public byte[] Make(string html)
        {
            LOG.Debug("Init Make");

            // step 1
            string fileName = this.GetTempFilePath();

            LOG.Debug("Result: " + fileName);

            // Landscape Letter, since Rotate swaps width and height, with 5-point margins on every
            // side.
            Document pdf = new Document(PageSize.Letter.Rotate(), 5, 5, 5, 5);

            // step 2
            var os = File.OpenWrite(fileName);
            // GetInstance attaches a writer to the document, so everything added to pdf is written
            // into os; the writer itself need not be kept.
            PdfWriter.GetInstance(pdf, os);

            LOG.Debug("Openning...");
            // step 3
            pdf.Open();

            // step 4
            List<IElement> parsed = HtmlWorker.ParseToList(new StringReader(html), null);
            // Parsed elements are added in the order they appear in the markup.
            for (int i = 0; i < parsed.Count; i++)
                pdf.Add(parsed[i]);
            
            // step 5
            LOG.Debug("Closing...");
            // Close finalizes the PDF, then the file stream is closed, so the bytes must be read only
            // after this.
            pdf.Close();
            os.Close();

            // return bytes
            byte[] ret = File.ReadAllBytes(fileName);

            // remove
            File.Delete(fileName);

            // The file was read and deleted above, so a successful call leaves nothing behind in
            // Output.
            return ret;
        }
        /// <summary>
        /// Make a pdf document using elements writers
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] Make(ObjectWrapper data)
        {
            LOG.Debug("Init Make");

            string fileName = this.GetTempFilePath();
            
            LOG.Debug("Result: " + fileName);

            Rectangle pageRect = PageSize.Letter.Rotate();

            // Uses the same landscape Letter size as the HTML overload, but with 20-point margins.
            Document pdf = new Document(pageRect, 20, 20, 20, 20);
            pdf.SetPageSize(pageRect);

            // Metadata is read from SignatureArgs, so SignatureArgs must be set before this
            // overload is called.
            pdf.AddTitle(this.SignatureArgs.Title);
            pdf.AddAuthor(this.SignatureArgs.Author);
            pdf.AddCreator(this.SignatureArgs.Creator);

            var os = File.OpenWrite(fileName);
            PdfWriter writer = PdfWriter.GetInstance(pdf, os);
            // Page events raised while pages are written are sent to PageEventHelper.
            writer.PageEvent = new PageEventHelper();

            LOG.Debug("Openning...");
            pdf.Open();

            foreach (var elementWriter in this.Elements)
            {
                // Every writer gets the same document and data wrapper, so each writer's content
                // follows the content of the writers before it.
                elementWriter.Write(pdf, data);
            }
            
            LOG.Debug("Closing...");
            pdf.Close();
            os.Close();

            // return bytes
            byte[] ret = File.ReadAllBytes(fileName);

            // remove
            File.Delete(fileName);

            return ret;
        }
        /// <summary>
        /// Sign an existing pdf returning it's contents
        /// </summary>
        /// <param name="content"></param>
        /// <param name="runtimeArgs"></param>
        /// <returns></returns>
        public byte[] Sign(byte[] content, Dictionary<string, string> runtimeArgs)
        {
            // Up to four temporary files are involved: the input copy, the cover page, the
            // stitched file and the signer's output.
            LOG.Debug("Init Sign");

            // Generate file name
            var input = this.GetTempFilePath();

            // Write temporary pdf result to deal with it later (it should be stitched with the cover page)
            File.WriteAllBytes(input, content);

            // Make the cover page
            String cover = this.MakeSignaturePage(runtimeArgs);

            // Stitch pdfs
            string stitched = this.StitchPdfs(cover, input);

            // Sign
            var output = this.SignatureMaker.Sign(stitched, this.SignatureArgs);
            // Return content
            var ret = File.ReadAllBytes(output);

            // When the flag is false, all four files stay in Output after the call.
            if (this.DeleteTempFiles)
            {
                File.Delete(input);
                File.Delete(cover);
                File.Delete(stitched);
                File.Delete(output);
            }

            return ret;
        }

        private string GetTempFilePath()
        {
            // A new GUID on each call gives each temporary file a distinct name of the form
            // <guid>.pdf inside Output.
            return Path.Combine(this.Output.FullName, string.Format("{0}.pdf", Guid.NewGuid()));
        }

        private String MakeSignaturePage(Dictionary<string, string> runtimeArgs)
        {
            // Returns the path of the finished cover file without deleting it; Sign stitches it
            // and decides whether to remove it.
            LOG.Debug("Init Cover");

            // step 1
            string fileName = this.GetTempFilePath();

            LOG.Debug("Result: " + fileName);

            // A Document created without arguments uses iText's default page size, A4 portrait,
            // unlike the landscape Letter pages of Make.
            Document pdf = new Document();

            pdf.AddTitle(this.SignatureArgs.Title);
            pdf.AddAuthor(this.SignatureArgs.Author);
            pdf.AddCreator(this.SignatureArgs.Creator);

            // step 2
            var os = File.OpenWrite(fileName);
            PdfWriter.GetInstance(pdf, os);

            LOG.Debug("Openning...");
            // step 3
            pdf.Open();

            // lets make a paragraph
            Paragraph p1 = new Paragraph("Signature Page", new Font(Font.TIMES_ROMAN, 24, Font.BOLD));

            pdf.Add(p1);

            // Each pair adds two paragraphs; with two arguments the page holds the title and four
            // lines.
            foreach (KeyValuePair<String, String> args in runtimeArgs)
            {
                this.WriteLine(pdf, args);
            }

            // step 5
            LOG.Debug("Closing...");
            pdf.Close();
            os.Close();

            return fileName;
        }

        private void WriteLine(Document pdf, KeyValuePair<String, String> args)
        {
            pdf.Add(new Paragraph(args.Key, COVER_PAGE_LABEL_FONT));
            pdf.Add(new Paragraph(args.Value, COVER_PAGE_VALUE_FONT));
        }

        private void WriteHeadLine(Document pdf, String text)
        {
            pdf.Add(new Paragraph(text, COVER_PAGE_HD_FONT));
        }

        private string StitchPdfs(params String[] fileNames)
        {
            // Concatenates the files in argument order; Sign passes the cover first, so the cover
            // page becomes page 1 of the result.
            string fileName = this.GetTempFilePath();

            // Counts pages already copied so later files' bookmarks can be moved. With a 1-page
            // cover, a content bookmark to its page 3 is shifted to page 4.
            int pageOffset = 0;
            var master = new List<System.util.INullValueDictionary<string, object>>();
            int i = 0;
            Document document = null;
            PdfCopy writer = null;
            FileStream os = null;
            while (i < fileNames.Length)
            {
                PdfReader reader = new PdfReader(fileNames[i]);
                // Named destinations are resolved into direct page references before pages are
                // imported.
                reader.ConsolidateNamedDestinations();

                int pageCount = reader.NumberOfPages;
                var bookmarks = SimpleBookmark.GetBookmark(reader);
                if (bookmarks != null)
                {
                    if (pageOffset != 0)
                    {
                        SimpleBookmark.ShiftPageNumbers(bookmarks, pageOffset, null);
                    }
                    master.AddRange(bookmarks);
                }
                pageOffset += pageCount;
                // The output document and PdfCopy are created only for the first file, sized from
                // its first page with rotation applied. With no file names, nothing is written and
                // the returned path does not exist.
                if (i == 0)
                {
                    document = new Document(reader.GetPageSizeWithRotation(1));
                    writer = new PdfCopy(document, os = new FileStream(fileName, FileMode.Create));
                    document.Open();
                }
                int pageNumber = 0;
                while (pageNumber < pageCount)
                {
                    // Page numbers are 1-based, so the counter is incremented before use, giving 1
                    // through pageCount.
                    pageNumber++;
                    if (writer != null)
                    {
                        var page = writer.GetImportedPage(reader, pageNumber);
                        writer.AddPage(page);
                    }
                }
                PrAcroForm form = reader.AcroForm;
                if (form != null && writer != null)
                {
                    // Form fields are carried over only from sources that have an AcroForm.
                    writer.CopyAcroForm(reader);
                }
                if (writer != null)
                {
                    // Releases the reader's imported data from the copy so the reader can be
                    // closed once its pages are written.
                    writer.FreeReader(reader);
                }
                reader.Close();
                i++;
            }
            if (master.Count > 0 && writer != null)
            {
                // The merged, shifted bookmark list becomes the outline only when at least one
                // source had bookmarks.
                writer.Outlines = master;
            }
            if (document != null)
            {
                // The document is closed before its stream so PdfCopy finishes the file before the
                // stream is released.
                document.Close();
                os.Close();
            }

            return fileName;
        }
    }
}
