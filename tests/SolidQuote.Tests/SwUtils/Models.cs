using System;
using System.IO;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace SolidQuote.Tests.SwUtils
{
    // The model files in examples/models, found from the test's folder upwards, opened on a new stand-in host.
    internal static class Models
    {
        public static string PathOf(string name)
        {
            // Climbing from the output folder finds examples/models whatever the build folder
            // depth.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var file = Path.Combine(dir.FullName, "examples", "models", name);
                if (File.Exists(file)) return file;
            }
            // This is reached only when no folder up to the root holds the file.
            throw new FileNotFoundException(name);
        }

        public static ModelDoc2 Open(SldWorks app, string name) => OpenFile(app, PathOf(name));

        // any model file, opened as a part or an assembly as its root says
        public static ModelDoc2 OpenFile(SldWorks app, string file)
        {
            int errors = 0, warnings = 0;
            // The whole file is read, and '<assembly' anywhere in it makes it an assembly.
            int type = File.ReadAllText(file).Contains("<assembly") ? (int)swDocumentTypes_e.swDocASSEMBLY : (int)swDocumentTypes_e.swDocPART;
            // Errors and warnings are not inspected.
            return app.OpenDoc6(file, type, 0, "", ref errors, ref warnings);
        }
    }
}
