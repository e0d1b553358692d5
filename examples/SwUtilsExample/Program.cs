using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace SwUtilsExample
{
    // Runs SwUtils (005) as the add-in does, on the SolidWorks stand-in:
    //   SwUtilsExample COMMAND MODEL.xml [arguments]
    // starts the host, opens the model file as the active document, then runs COMMAND on it
    // (each command is a class COMMANDCommand in this folder with Run(SldWorks, ModelDoc2, string[])).
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Any type whose name ends in Command counts. Each one needs a public static Run, or
            // the GetMethod call below returns null and Invoke fails.
            var commands = typeof(Program).Assembly.GetTypes().Where(t => t.Name.EndsWith("Command")).ToList();
            // With fewer than two arguments, or a command name that matches no class (case
            // ignored), the usage text is printed.
            var command = args.Length < 2 ? null
                : commands.FirstOrDefault(t => string.Equals(t.Name, args[0] + "Command", StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                Console.WriteLine("usage: SwUtilsExample COMMAND MODEL.xml [arguments]; commands: "
                    + string.Join(", ", commands.Select(t => t.Name.Substring(0, t.Name.Length - "Command".Length).ToLowerInvariant())));
                return 1;
            }

            SldWorks swApp = SolidWorks.StandIn.Host.Start();
            string file = Path.GetFullPath(args[1]);
            int errors = 0, warnings = 0;
            // The type is guessed from the file text, so "<assembly" anywhere in it makes the file
            // open as an assembly.
            int type = File.ReadAllText(file).Contains("<assembly")
                ? (int)swDocumentTypes_e.swDocASSEMBLY : (int)swDocumentTypes_e.swDocPART;
            ModelDoc2 doc = swApp.OpenDoc6(file, type, 0, "", ref errors, ref warnings);
            if (doc == null)
            {
                Console.WriteLine("cannot open " + file + " (errors " + errors + ")");
                return 1;
            }
            Console.WriteLine("opened " + doc.GetTitle() + " (errors " + errors + ")");

            // An exception thrown by Run reaches the caller wrapped in TargetInvocationException.
            command.GetMethod("Run", BindingFlags.Public | BindingFlags.Static)
                .Invoke(null, new object[] { swApp, doc, args.Skip(2).ToArray() });
            return 0;
        }
    }
}
