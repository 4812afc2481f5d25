// Replaces part of Spring.NET (Spring.Core.IO): resources given as file paths in the object definitions.
using System;
using System.IO;

namespace Spring.Core.IO
{
    /// <summary>
    /// A resource that is a file.
    /// </summary>
    public interface IResource
    {
        FileInfo File { get; }
    }

    /// <summary>
    /// A file given as "~/path" or "file://~/path" (from the application root, the AppDomain's base
    /// directory), "file://path" or a plain path.
    /// </summary>
    public class FileSystemResource : IResource
    {
        public FileSystemResource(string path)
        {
            File = new FileInfo(ResolvePath(path));
        }

        public FileInfo File { get; private set; }

        /// <summary>
        /// Maps "~/" and "file://" to a path of the file system.
        /// </summary>
        public static string ResolvePath(string path)
        {
            path = path.Trim();
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = path.Substring("file://".Length);
            if (path.StartsWith("~"))
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.Substring(1).TrimStart('/', '\\'));
            return Path.GetFullPath(path);
        }

        public override string ToString()
        {
            return File.FullName;
        }
    }
}
