using System;
using Microsoft.Win32;

namespace Eltatra.Utility
{
	/// <summary>
	/// Class to hold all helping functions for Document related operations for Document Upload
	/// </summary>
	public static class MimeExtenstionUtility
	{
		/// <summary>
		/// Returns the content type of a document by its extenstion
		/// </summary>
		/// <param name="ext">Extenstion of the file to determine the type</param>
		/// <returns>Name of the content type of a that file extenstion</returns>
		public static string GetContentTypeByExtenstion(string ext)
		{
			// The content type comes from the Windows registry under HKEY_CLASSES_ROOT, else (a
			// server without it) from the framework's own mapping. Pass the extension with its
			// leading dot, for example ".pdf"; a null extension throws.
			string strResult = System.Web.MimeMapping.GetMimeMapping(ext);
			ext = ext.ToLower();
			RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(ext);
			if (regKey != null && regKey.GetValue("Content Type") != null)
				strResult = regKey.GetValue("Content Type").ToString();
			return strResult;
		}
	}
}
