/*
 * Holds the document metadata and signing details (reason, contact, locality) for a signed PDF,
 * plus a SignatureDisplay for its visible appearance. Init must run first: it validates the
 * required strings and the display, and turns a missing Keywords into an empty string. GetAllArgs
 * merges the Other entries with six standard info keys, and GetStreamedArgs serializes that merged
 * dictionary as an XMP packet through iTextSharp's XmpWriter. Reason, Contact and Locality are
 * checked by Init but never go into the dictionary or the XMP bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using iTextSharp.text.pdf;
using iTextSharp.text.xml.xmp;
using iTextSharp.text.pdf.security;


namespace Eltatra.Pdf {
   public class PdfSignatureArgs {
      #region Properties
      private string author;
      public string Author {
         get { return author; }
         set { author = value; }
      }
      private string title;
      public string Title {
         get { return title; }
         set { title = value; }
      }
      private string subject;
      public string Subject {
         get { return subject; }
         set { subject = value; }
      }
      private string keywords;
      public string Keywords {
         get { return keywords; }
         set { keywords = value; }
      }
      private string producer;
      public string Producer {
         get { return producer; }
         set { producer = value; }
      }
      private string creator;
      public string Creator {
         get { return creator; }
         set { creator = value; }
      }
      private string reason;
      public string Reason {
         get { return reason; }
         set { reason = value; }
      }
      private string contact;
      public string Contact {
         get { return contact; }
         set { contact = value; }
      }
      private string locality;
      public string Locality {
         get { return locality; }
         set { locality = value; }
      }
      private SignatureDisplay display;
      public SignatureDisplay Display {
         get { return display; }
         set { display = value; }
      }
      private Dictionary<string, string> other;
      public Dictionary<string, string> Other {
         get { return other; }
         set { other = value; }
      }
      #endregion
      #region Methods
      /// <summary>
      /// Checks run in order and stop at the first failure, and an empty string fails the same as
      /// null. Display is checked and initialized before any string, so a missing background file
      /// is reported before a missing Author.
      /// </summary>
      public void Init() {
         if (Display == null)
            throw new ArgumentNullException("Display");
         Display.Init();

         if (string.IsNullOrEmpty(Author))
            throw new ArgumentNullException("Author");
         if (string.IsNullOrEmpty(Title))
            throw new ArgumentNullException("Title");
         if (string.IsNullOrEmpty(Subject))
            throw new ArgumentNullException("Subject");
         // Keywords is the only optional field, and setting it to an empty string keeps a null
         // value out of the dictionary built later.
         if (string.IsNullOrEmpty(Keywords))
            Keywords = string.Empty;
         if (string.IsNullOrEmpty(Producer))
            throw new ArgumentNullException("Producer");
         if (string.IsNullOrEmpty(Creator))
            throw new ArgumentNullException("Creator");
         if (string.IsNullOrEmpty(Reason))
            throw new ArgumentNullException("Reason");
         if (string.IsNullOrEmpty(Contact))
            throw new ArgumentNullException("Contact");
         if (string.IsNullOrEmpty(Locality))
            throw new ArgumentNullException("Locality");
      }
      public Dictionary<string, string> GetAllArgs() {
         // Copying Other means a null Other throws here. If Other already holds any of the six
         // keys added below, the matching Add throws ArgumentException.
         Dictionary<string, string> ret = new Dictionary<string, string>(Other);
         ret.Add("Author", Author);
         ret.Add("Title", Title);
         ret.Add("Subject", Subject);
         ret.Add("Keywords", Keywords);
         ret.Add("Producer", Producer);
         ret.Add("Creator", Creator);
         return ret;
      }
      //see http://itextsharp.epibyte.com/html/f4e3f6a3-3bd3-d2e7-4ead-9c52d8356e68.htm
      public byte[] GetStreamedArgs() {
         MemoryStream os = new MemoryStream();
         XmpWriter xmp = new XmpWriter(os, new System.util.NullValueDictionary<string, string>(GetAllArgs()));
         // Close finishes writing the packet into os, so the bytes are complete only after this
         // call; ToArray still works on the closed MemoryStream.
         xmp.Close();
         return os.ToArray();
      }
      #endregion
   }
}
