using System.Collections.Generic;
using iTextSharp.text;
using Spring.Objects;
using log4net;

namespace Eltatra.Pdf
{
    /// <summary>
    /// Base of the element writers: writes the element that GetElement builds from the context,
    /// or a literal value as a paragraph, "Label: value" when a label is given.
    /// </summary>
    public abstract class ElementWriter : IElementWriter
    {
        protected static ILog LOG = LogManager.GetLogger(typeof(ElementWriter));

        private List<IElementWriter> subElements = new List<IElementWriter>();

        public string Select { get; set; }

        public string Label { get; set; }

        public List<IElementWriter> SubElements
        {
            get { return subElements; }
            set { subElements = value; }
        }

        /// <summary>
        /// Checks the writer after its properties are set, and its sub-elements with it.
        /// </summary>
        public virtual void Init()
        {
            if (subElements == null)
                subElements = new List<IElementWriter>();
            foreach (var ew in subElements)
                ew.Init();
        }

        public abstract IElement GetElement(IElement element, ObjectWrapper data);

        /// <summary>
        /// Nothing to prepare in the base.
        /// </summary>
        public virtual void BeforeWrite(Document pdf, ObjectWrapper context)
        {
        }

        public virtual void Write(Document pdf, ObjectWrapper context)
        {
            BeforeWrite(pdf, context);
            IElement element = GetElement(null, context);
            if (element != null)
                pdf.Add(element);
        }

        public virtual void Write(Document pdf, string value)
        {
            Write(pdf, value, null);
        }

        public virtual void Write(Document pdf, string value, string label)
        {
            pdf.Add(new Paragraph(string.IsNullOrEmpty(label) ? value : string.Format("{0}: {1}", label, value)));
        }
    }
}
