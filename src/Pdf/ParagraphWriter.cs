using System;
using iTextSharp.text;
using Spring.Objects;

namespace Eltatra.Pdf
{
    /// <summary>
    /// Writes one paragraph: the value at Select ("Label: value" when a label is given), or the label
    /// alone when there is no Select; Type picks a heading or the normal font.
    /// </summary>
    public class ParagraphWriter : ElementWriter
    {
        private static readonly Font H1_FONT = new Font(Font.TIMES_ROMAN, 16, Font.BOLD);
        private static readonly Font H2_FONT = new Font(Font.TIMES_ROMAN, 12, Font.BOLD);
        private static readonly Font DEFAULT_FONT = new Font(Font.TIMES_ROMAN, 10, Font.NORMAL);

        public ElementWriterParagraphType Type { get; set; }

        public override IElement GetElement(IElement element, ObjectWrapper data)
        {
            string text = Label;
            if (!string.IsNullOrEmpty(Select))
            {
                object value = data.GetPropertyValue(Select);
                text = string.IsNullOrEmpty(Label) ? Convert.ToString(value) : string.Format("{0}: {1}", Label, value);
            }
            Font font = Type == ElementWriterParagraphType.H1 ? H1_FONT : Type == ElementWriterParagraphType.H2 ? H2_FONT : DEFAULT_FONT;
            var paragraph = new Paragraph(text, font);
            if (Type != ElementWriterParagraphType.Default) paragraph.SpacingBefore = 8;
            return paragraph;
        }
    }
}
