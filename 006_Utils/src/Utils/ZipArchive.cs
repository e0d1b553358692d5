/*
 * Zip support built on System.IO.Packaging. An instance creates a package file, stores files or
 * streams in it as uncompressed parts, and writes it out on Dispose. Static helpers unpack a byte
 * array into name-to-bytes entries, pack entries into an in-memory package, and test whether bytes
 * open as a package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace Utils
{
    public class ZipArchive : IDisposable
    {
        private Package mInnerPackage;

        public ZipArchive(string filePath)
        {
            // FileMode.Create overwrites any existing file; the package stays open until Dispose.
            mInnerPackage = Package.Open(filePath, FileMode.Create, FileAccess.ReadWrite);
        }

        public void AddFile(string filePath, string fileName = null)
        {
            if (fileName == null)
                fileName = Path.GetFileName(filePath);

            // Put the specified file into the zip archive.
            using (var tempStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                this.AddStream(tempStream, fileName);
            }
        }

        public void AddStream(Stream stream, string fileName)
        {
            // Create a Part object within the zip package.
            var part = mInnerPackage.CreatePart(PackUriHelper.CreatePartUri(new Uri("/" + fileName, UriKind.Relative)), "application/zip", CompressionOption.NotCompressed);

            CopyStream(stream, part.GetStream());
        }

        private static void CopyStream(Stream source, Stream target)
        {
            // Copies in 4096-byte chunks until Read returns 0, starting from the source's current
            // position.
            byte[] buffer = new byte[0x1000];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                target.Write(buffer, 0, read);
            }
        }

        public void Dispose()
        {
            // Close writes the parts to the file; the archive cannot be used afterwards.
            mInnerPackage.Close();
        }

        public static Dictionary<string, byte[]> TryToUnZip(byte[] arr)
        {
            var files = new Dictionary<string, byte[]>();

            try
            {
                using (Package package = Package.Open(new MemoryStream(arr), FileMode.Open, FileAccess.Read))
                {
                    var parts = package.GetParts();
                    foreach (var part in parts)
                    {
                        var partStream = part.GetStream(System.IO.FileMode.Open, System.IO.FileAccess.Read);
                        var data = partStream.ReadStream();
                        // Keys are the last URI segment, unescaped, so "/My%20Part.step" becomes
                        // "My Part.step"; two parts with the same name in different folders make
                        // Add throw.
                        files.Add(Uri.UnescapeDataString(Path.GetFileName(part.Uri.ToString())), data);
                    }
                }

                return files;
            }
            catch (Exception ex)
            {
                Log.Trace(ex);
                throw;
            }
        }

        public static byte[] TryToZip(Dictionary<string, byte[]> files)
        {
            // A single entry is returned as its raw bytes, not wrapped in a package; an empty
            // dictionary yields a package with no parts.
            if (files.Count == 1)
                return files.First().Value;

            var stream = new MemoryStream();
            var package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite);

            foreach (var file in files)
            {
                var part = package.CreatePart(PackUriHelper.CreatePartUri(new Uri("/" + file.Key, UriKind.Relative)), "application/zip", CompressionOption.NotCompressed);
                var partStream = part.GetStream(System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);

                partStream.Write(file.Value, 0, file.Value.Length);
            }

            package.Close();
            // Closing the package writes the zip structure into the stream, which is then rewound
            // and copied out.
            stream.Seek(0, SeekOrigin.Begin);
            var arr = new byte[stream.Length];
            stream.Read(arr, 0, (int)stream.Length);
            stream.Close();
            return arr;
        }
        public static bool IsAnArchive(byte[] file)
        {
            MemoryStream stream = null;
            try
            {
                stream = new MemoryStream();
                stream.Write(file, 0, file.Length);
                // Any exception while opening means the bytes are not a readable package, so the
                // method returns false.
                var package = Package.Open(stream, FileMode.Open, FileAccess.Read);
                package.Close();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
            }
        }
    }
}
