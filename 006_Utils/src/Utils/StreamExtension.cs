/*
 * Produces byte arrays from a seekable stream, which is read to its end and then closed, and from
 * an Image encoded in a given format.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Utils
{
    public static class StreamUtils
    {
        public static byte[] ReadStream(this Stream stream)
        {
            int totalLength = 0;

            try
            {
                // The buffer holds the whole stream, so Length must be supported and must fit an
                // int; an empty stream reads 0 bytes and yields an empty array.
                int bufferSize = Convert.ToInt32(stream.Length);
                byte[] buffer = new byte[bufferSize];
                MemoryStream memStream = new MemoryStream();
                while (stream.CanRead)
                {
                    int length = stream.Read(buffer, 0, bufferSize);
                    if (length == 0)
                        break;
                    totalLength += length;
                    memStream.Write(buffer, 0, length);
                }

                // The caller's stream is closed here and cannot be used afterwards.
                stream.Close();
                byte[] result = new byte[totalLength];
                memStream.Position = 0;
                memStream.Read(result, 0, totalLength);
                return result;
            }
            catch (Exception ex)
            {
                Log.Trace(ex);
                throw;
            }
        }

        public static byte[] GetImageBytes(this Image image, ImageFormat format)
        {
            MemoryStream stream = new MemoryStream();

            image.Save(stream, format);
            byte[] arr = new byte[stream.Length];

            // Save leaves the position at the end, so rewinding is required before copying the
            // encoded bytes.
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(arr, 0, (int)stream.Length);

            stream.Flush();

            return arr;
        }
    }
}
