/*
 * Console program that exercises Utils. It parses each file name given, zips only the files that
 * exist, reads the archive back from its bytes, and writes a Client log entry whose expected path
 * it prints. The archive is read back only after the using block has disposed the writer.
 */
using System;
using System.IO;
using System.Linq;
using Utils;

namespace UtilsExample
{
    // Parses part file names, zips the existing ones, lists the archive back and logs where the log went.
    // Usage: UtilsExample ARCHIVE.zip FILE...
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: UtilsExample ARCHIVE.zip FILE...");
                return 1;
            }

            string archive = args[0];
            var names = args.Skip(1).ToArray();
            foreach (var name in names)
            {
                var parts = NameParser.ParseName(name);
                Console.WriteLine($"{name}: name '{parts.Name}', revision '{parts.Revision}', print description '{parts.PrintDescription}'");
            }

            // Names of files that do not exist are still parsed above but left out of the zip, and
            // the count line shows how many existed.
            var existing = names.Where(File.Exists).ToArray();
            using (var zip = new ZipArchive(archive))
            {
                foreach (var file in existing)
                    zip.AddFile(file);
            }
            Console.WriteLine($"{archive}: {existing.Length} of {names.Length} files zipped; it holds:");
            foreach (var entry in ZipArchive.TryToUnZip(File.ReadAllBytes(archive)))
                Console.WriteLine($"  {entry.Key} ({entry.Value.Length} bytes)");

            // ixremexLogger writes under the folder of Utils.dll (minus a trailing "bin"), in Logs/Info.
            string dir = Path.GetDirectoryName(new Uri(typeof(ixremexLogger).Assembly.CodeBase).LocalPath);
            // The file name is the current date in MM_dd_yyyy form, an underscore, the logger
            // type's name and .log; the path is only computed here, not created.
            string log = Path.Combine(dir.MakeEndWithSeparator(false).MakeEndWith("bin", false), "Logs", "Info",
                DateTime.Now.ToString("MM_dd_yyyy") + "_" + LoggerType.Client + ".log");
            ixremexLogger.Write($"UtilsExample zipped {existing.Length} files into {Path.GetFullPath(archive)}; this log is {log}", LoggerType.Client);
            // "missing" means the logger wrote somewhere other than the path computed above, or
            // wrote nothing at all.
            Console.WriteLine($"log: {log} ({(File.Exists(log) ? "written" : "missing")})");
            return 0;
        }
    }
}
