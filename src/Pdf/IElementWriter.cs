#region Using Directives
using System.Collections.Generic;
using iTextSharp.text;
using Spring.Objects;
#endregion
namespace Eltatra.Pdf
{
    /// <summary>
    /// Enumeration of paragraph element writer types
    /// </summary>
    public enum ElementWriterParagraphType
    {
        /// <summary>
        /// Normal paragraph.
        /// </summary>
        Default,
        /// <summary>
        /// First-level heading.
        /// </summary>
        H1,
        /// <summary>
        /// Second-level heading.
        /// </summary>
        H2
    }

    /// <summary>
    /// Interface for element writing
    /// </summary>
    public interface IElementWriter
    {
        // properties to be selected from the object's model
        string Select { get; set; }

        // the label to use
        string Label { get; set; }

        // abstract method to be invoked after dom is loaded
        void Init();

        /// <summary>
        /// Builds the iTextSharp element from data and returns it, using element as the container.
        /// </summary>
        IElement GetElement(IElement element, ObjectWrapper data);
        /// <summary>
        /// Called before Write so the writer can prepare from context.
        /// </summary>
        void BeforeWrite(Document pdf, ObjectWrapper context);

        /// <summary>
        /// Writes the Select value taken from context.
        /// </summary>
        void Write(Document pdf, ObjectWrapper context);
        /// <summary>
        /// Writes a literal value with no label.
        /// </summary>
        void Write(Document pdf, string value);
        /// <summary>
        /// Writes a literal value with a label.
        /// </summary>
        void Write(Document pdf, string value, string label);
        
        // supports child elements
        List<IElementWriter> SubElements { get; set; }
    }
}
