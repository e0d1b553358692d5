/*
 * Pairs a source document path with a temporary copy path, and when disposed deletes only the
 * temporary copy.
 */
using System;
using System.IO;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Utils;
using File = System.IO.File;
using Path = System.IO.Path;

namespace SwUtils
{
    public class TempFile : IDisposable
    {
        public string OriginalFileName { get; protected set; }
        public string TempFileName { get; protected set; }

        public TempFile(string originalFile, string tempFile)
        {
            this.OriginalFileName = originalFile;
            this.TempFileName = tempFile;
        }

        public void Delete()
        {
            this.Dispose();
        }

        /// <summary>
        /// Errors during deletion and a missing file are both ignored, so calling this twice or on
        /// a locked file does not throw; OriginalFileName is never deleted.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (System.IO.File.Exists(TempFileName))
                {
                    System.IO.File.Delete(TempFileName);
                }
            }
            catch
            {
            }
        }
    }
}
