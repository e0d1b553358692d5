using System;
using System.IO;
using System.Linq;
using SolidWorks.Interop.sldworks;
using SwUtils;

namespace SwUtilsExample
{
    // SwUtilsExample pack MODEL.xml STORAGE: the quote files of the document as the add-in makes them before it sends a
    // quote (TempFileHelper: the preview image, then PackFilesToTemp: a zip of the document and the documents it uses)
    // in the folder STORAGE; prints the files written, then removes them (CleanTempFiles).
    public static class PackCommand
    {
        public static void Run(SldWorks swApp, ModelDoc2 doc, string[] args)
        {
            string storage = Path.GetFullPath(args.Length > 0 ? args[0] : "quote-files");
            Directory.CreateDirectory(storage);

            var helper = new TempFileHelper(swApp, doc, ".zip", ".png", storage);
            foreach (var file in helper.PackFilesToTemp())
            {
                Console.WriteLine("packed " + file.OriginalFileName + " into " + file.TempFileName);
            }
            Console.WriteLine("preview " + helper.QuoteImagePath);
            Console.WriteLine("written in " + storage + ":");
            foreach (var file in Directory.GetFileSystemEntries(storage))
            {
                Console.WriteLine("  " + Path.GetFileName(file) + " (" + new FileInfo(file).Length + " bytes)");
            }

            helper.CleanTempFiles();
            Console.WriteLine("after CleanTempFiles: " + Directory.GetFileSystemEntries(storage).Length + " files left");
        }
    }
}
