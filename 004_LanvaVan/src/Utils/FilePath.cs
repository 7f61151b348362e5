using System.IO;
using System.Text;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Helpers for file and folder names.
    /// </summary>
    public static class FilePath
    {
        /// <summary>
        /// Creates the folder of a file (or the folder itself) when it does not exist.
        /// </summary>
        /// <param name="path">A file name, or a folder when <paramref name="isFileName"/> is false.</param>
        /// <param name="isFileName">Whether path names a file whose folder is meant.</param>
        public static void CreateFolderIfNotExists(string path, bool isFileName = true)
        {
            string folder = isFileName ? Path.GetDirectoryName(path) : path;
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// Gives a file name that does not exist yet: the name itself, or the name with " (n)"
        /// before its extension for the first n that is free.
        /// </summary>
        public static string CreateUniqueFileName(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return fileName;
            }
            string folder = Path.GetDirectoryName(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);
            int number = 1;
            string unique;
            do
            {
                unique = Path.Combine(folder, string.Format("{0} ({1}){2}", name, number++, extension));
            }
            while (File.Exists(unique));
            return unique;
        }

        /// <summary>
        /// Removes the characters a file name cannot hold.
        /// </summary>
        public static string FilterInvalidFileCharacters(string fileName)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            StringBuilder result = new StringBuilder(fileName.Length);
            foreach (char c in fileName)
            {
                if (System.Array.IndexOf(invalid, c) < 0)
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
