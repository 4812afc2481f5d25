using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Eltatra.Pdf
{
    /// <summary>
    /// Numbers the pages: "Page N" centred at the foot of each page.
    /// </summary>
    public class PageEventHelper : PdfPageEventHelper
    {
        private static readonly Font FOOTER_FONT = new Font(Font.TIMES_ROMAN, 8, Font.NORMAL);

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            Rectangle page = document.PageSize;
            ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_CENTER,
                new Phrase(string.Format("Page {0}", writer.PageNumber), FOOTER_FONT),
                (page.Left + page.Right) / 2, page.Bottom + 10, 0);
        }
    }
}
