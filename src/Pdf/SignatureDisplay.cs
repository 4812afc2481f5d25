/*
 * Validates and fills in the visible signature's settings: Init requires an existing background
 * file and replaces an empty Size or Location with defaults.
 */
using System.Drawing;
using Spring.Core.IO;
using iTextSharp.text.pdf;
using iTextSharp.text.xml.xmp;

namespace Eltatra.Pdf {
   public class SignatureDisplay {
      #region Properties
      private IResource background;
      public IResource Background {
         get { return background; }
         set { background = value; }
      }
      private Point location;
      public Point Location {
         get { return location; }
         set { location = value; }
      }
      private Size size;
      public Size Size {
         get { return size; }
         set { size = value; }
      }
      #endregion
      #region Methods
      public void Init() {
         if ((Background == null) || (!Background.File.Exists))
            throw new System.IO.FileNotFoundException(Background == null ? "Background" : Background.File.FullName);
         // Size.IsEmpty is true only when width and height are both zero, so a size like (0, 50)
         // is kept as given.
         if (Size.IsEmpty)
            Size = Shared.DefaultSignatureDisplaySize;
         // The origin (0, 0) also counts as empty, so it is replaced by (20, 20) and cannot be
         // chosen.
         if (Location.IsEmpty)
            Location = new Point(20, 20);
      }
      #endregion
   }
}
