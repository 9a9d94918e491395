using System;
using System.IO;
using System.Linq;

namespace Mivivik.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Sets the file's write time to now.
        /// </summary>
        public static void Touch(string path)
        {
            File.SetLastWriteTime(path, DateTime.Now);
        }

        /// <summary>
        /// The bytes of every file in the folder and its subfolders.
        /// </summary>
        public static long GetDirectorySize(string path)
        {
            return new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
        }
    }
}
