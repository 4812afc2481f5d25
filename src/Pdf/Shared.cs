using System.Drawing;

namespace Eltatra.Pdf
{
    /// <summary>
    /// Values shared by the PDF classes.
    /// </summary>
    public static class Shared
    {
        /// <summary>
        /// Size, in points, of a signature display that gives none: 200 by 50.
        /// </summary>
        public static Size DefaultSignatureDisplaySize
        {
            get { return new Size(200, 50); }
        }
    }
}
