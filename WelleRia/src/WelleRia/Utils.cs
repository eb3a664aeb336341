using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace WelleRia
{
    public static class Utils
    {
        /// <summary>
        /// Folder the program runs from, always ending with a path separator, so file names can be
        /// appended to it directly.
        /// </summary>
        public static string GetCurrAppDir()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            if (!dir.EndsWith(Path.DirectorySeparatorChar.ToString())) dir += Path.DirectorySeparatorChar;
            return dir;
        }

        /// <summary>
        /// GZip form of data. Level 0 stores without compression, 1 is the fastest and higher
        /// levels compress best.
        /// </summary>
        public static byte[] Compress(byte[] data, int level)
        {
            CompressionLevel cl = level <= 0 ? CompressionLevel.NoCompression : level == 1 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream gz = new GZipStream(ms, cl))
                {
                    gz.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream ms = new MemoryStream())
            {
                gz.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static byte[] CompressString(string s)
        {
            return Compress(Encoding.UTF8.GetBytes(s), 2);
        }

        public static string DecompressString(byte[] data)
        {
            return Encoding.UTF8.GetString(Decompress(data));
        }

        /// <summary>
        /// Deletes the folder with all its files and subfolders. A missing folder is left alone.
        /// </summary>
        public static void DeleteDir(string path)
        {
            if (Directory.Exists(path)) Directory.Delete(path, true);
        }
    }
}
