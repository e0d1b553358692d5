/*
 * Runs each general Utils helper once on realistic values: unit conversion and tolerant
 * comparison, file-name parsing, string helpers, process-type names, zip archives, image bytes,
 * logging, WCF bindings and property snapshots. Logging is checked by reading the dated log files
 * under the output folder. LogFile, ReadFrom, SizeOf and Item are internal or public, so
 * UtilsRuleTests reuses them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.ServiceModel.Channels;
using System.Windows.Media.Media3D;
using Utils;
using Xunit;

namespace SolidQuote.Tests.Utils
{
    // One test per Utils job (U1-U9 of shared/PLAN.md).
    public class UtilsJobTests
    {
        // Output folder of the tests; ixremexLogger writes into its Logs/ (it does not end in "bin").
        internal static readonly string OutDir = Path.GetDirectoryName(new Uri(typeof(UtilsJobTests).Assembly.CodeBase).LocalPath);

        /// <summary>
        /// Builds the path of the file the logger is expected to use: Logs/&lt;message
        /// folder&gt;/&lt;MM_dd_yyyy&gt;_&lt;logger name&gt;.log under OutDir, dated by
        /// DateTime.Now.
        /// </summary>
        internal static string LogFile(string messageFolder, string loggerName) =>
            Path.Combine(OutDir, "Logs", messageFolder, DateTime.Now.ToString("MM_dd_yyyy") + "_" + loggerName + ".log");

        /// <summary>
        /// Returns only the text after offset, so a check can ignore what earlier runs wrote.
        /// Math.Min keeps Substring in range if the file is shorter than offset.
        /// </summary>
        internal static string ReadFrom(string file, long offset)
        {
            var text = File.ReadAllText(file);
            return text.Substring((int)Math.Min(offset, text.Length));
        }

        /// <summary>
        /// The size is counted in characters, matching ReadFrom's Substring offset. A missing file
        /// counts as 0, so ReadFrom then returns the whole file.
        /// </summary>
        internal static long SizeOf(string file) => File.Exists(file) ? File.ReadAllText(file).Length : 0;

        /// <summary>
        /// Item mixes property kinds: ints, doubles and strings alongside a DateTime and an enum.
        /// The snapshot test expects the DateTime and the enum to be left out.
        /// </summary>
        public class Item
        {
            public int Count { get; set; }
            public double Width { get; set; }
            public string Name { get; set; }
            public string Note { get; set; }
            public DateTime Made { get; set; }
            public ProcessType Process { get; set; }
        }

        [Fact]
        public void U1_UnitsAndTolerances()
        {
            // 25.4 / 1000 is one inch in metres, so converting it with MetersToInch must give 1.
            Assert.True((25.4 / 1000 * MathUtils.MetersToInch).ApproximatelyEquals(1));
            // The two cases differ from 4.8 by 5e-7 and by 0.001. The absolute tolerance of
            // ApproximatelyEquals must accept the first and reject the second.
            Assert.True(4.7999995.ApproximatelyEquals(4.8));
            Assert.False(4.799.ApproximatelyEquals(4.8));
            // The relative check must accept 0.005 in 1000, a ratio of 5e-6, and reject 1.02 in
            // 1000, about 1e-3.
            Assert.True(1000.0.ApproximatelyEqualsRelative(1000.005));
            Assert.False(1000.0.ApproximatelyEqualsRelative(1001.02));
            Assert.True((Math.PI * MathUtils.RadianToDegrees).ApproximatelyEquals(180));
            Assert.True(new Vector3D(0, 0, 2).GetNormalized().GetNegative().ApproximatelyEquals(-MathUtils.Standard_Z));
            // 0.0254, 0.0508 and 0.0762 m are 1, 2 and 3 inches, so the converted volume is 1 × 2
            // × 3 = 6.
            var inches = MathUtils.ConvertSize3DUnits(new Size3D(0.0254, 0.0508, 0.0762), MathUtils.MetersToInch);
            Assert.True(inches.GetVolume().ApproximatelyEquals(6));
            Assert.Equal("0.060\"", (MathUtils.MINIMUM_ALLOWED_CORNER_RADIUS * MathUtils.MetersToInch).FormatThickness());
        }

        [Fact]
        public void U2_FileNameGivesNameRevisionAndPrintDescription()
        {
            // Path.Combine puts a folder in front of the name. ParseName must use only the file
            // name, without its .SLDPRT extension.
            var parts = NameParser.ParseName(Path.Combine("Parts", "Bracket_revB_laser.SLDPRT"));

            Assert.Equal(new[] { "Bracket", "B", "laser" }, new[] { parts.Name, parts.Revision, parts.PrintDescription });
        }

        [Fact]
        public void U3_StringHelpers()
        {
            var names = new List<string> { "Plate10", "plate9", "Bracket" };
            // The order is case-insensitive and numeric: plate9 sorts before Plate10, although "1"
            // < "9" as text.
            names.Sort(new StringUtils.NaturalStringComparer());

            Assert.Equal(new[] { "Bracket", "plate9", "Plate10" }, names);
            Assert.Equal("/quotes/", "quotes".MakeStartWithWebSeparator().MakeEndWithWebSeparator());
            // Only the digits 15551234567 are poured into the # slots of the mask. The +, spaces
            // and brackets of the input are dropped.
            Assert.Equal("1-555-123-4567", StringUtils.formatPhoneNumber("+1 (555) 123 4567", "#-###-###-####"));
            Assert.Equal("Part Name XML File", StringUtils.ConverCamelCaseToReadableText("PartNameXMLFile"));
            // "27.3.0-047" becomes 27.3.47: the 047 after the dash is the third part, and the 0
            // before the dash is dropped.
            Assert.Equal(new Version(27, 3, 47), StringUtils.GetSWVersionFromString("27.3.0-047"));
        }

        [Fact]
        public void U4_ProcessTypeNamesRoundTrip()
        {
            // Every enum value must have a display string that maps back to it, so a value added
            // without both names fails here.
            foreach (ProcessType type in Enum.GetValues(typeof(ProcessType)))
                Assert.Equal(type, type.ToDisplayString().ToEnumString());
            Assert.Equal("Sheet Metal", ProcessType.SheetMetal.ToDisplayString());
        }

        [Fact]
        public void U5_ZipArchiveHoldsFilesAndStreams()
        {
            var dir = Directory.CreateDirectory(Path.Combine(OutDir, "zipjob")).FullName;
            var file = Path.Combine(dir, "PN-1234 rev 3.step");
            File.WriteAllText(file, "ISO-10303-21;");
            var archive = Path.Combine(dir, "quote.zip");

            // The archive is read back only after the using block has disposed it.
            using (var zip = new ZipArchive(archive))
            {
                zip.AddFile(file);
                zip.AddStream(new MemoryStream(new byte[] { 1, 2, 3 }), "preview.png");
            }

            var bytes = File.ReadAllBytes(archive);
            var files = ZipArchive.TryToUnZip(bytes);
            Assert.True(ZipArchive.IsAnArchive(bytes));
            // Ordinal ordering makes the check independent of the order in which the entries are
            // unzipped.
            Assert.Equal(new[] { "PN-1234 rev 3.step", "preview.png" }, files.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal("ISO-10303-21;", System.Text.Encoding.ASCII.GetString(files["PN-1234 rev 3.step"]));
            Assert.Equal(new byte[] { 1, 2, 3 }, files["preview.png"]);
        }

        [Fact]
        public void U6_ImageBytesReadBackFromAStream()
        {
            using (var bitmap = new Bitmap(3, 2))
            {
                bitmap.SetPixel(1, 1, Color.Red);
                // ReadStream turns the PNG stream back into bytes, and those bytes are then
                // decoded into a new bitmap.
                var bytes = new MemoryStream(bitmap.GetImageBytes(ImageFormat.Png)).ReadStream();

                using (var image = new Bitmap(new MemoryStream(bytes)))
                {
                    Assert.Equal(new Size(3, 2), image.Size);
                    Assert.Equal(Color.Red.ToArgb(), image.GetPixel(1, 1).ToArgb());
                }
            }
        }

        [Fact]
        public void U7_FileLoggerAndLog()
        {
            // Trace of a message is expected in the Info folder, trace of an exception in the
            // Error folder, and PrintStack in the Client log.
            string info = LogFile("Info", "Traces"), error = LogFile("Error", "Traces"), client = LogFile("Info", "Client");
            // The client log is read from its earlier size, so only the stack written by this call
            // is searched.
            long clientStart = SizeOf(client);
            var marker = Guid.NewGuid().ToString();

            Log.Trace("trace " + marker);
            Log.Trace(new InvalidOperationException("failed " + marker));
            ixremexLogger.PrintStack(LoggerType.Client);

            Assert.Contains("Message: trace " + marker, File.ReadAllText(info));
            // The error entry is expected with a doubled "Message: " prefix before the exception's
            // text.
            Assert.Contains("Message: Message: failed " + marker, File.ReadAllText(error));
            Assert.Contains(nameof(U7_FileLoggerAndLog), ReadFrom(client, clientStart));
            var nl = Environment.NewLine;
            // GetLogFor writes each property as "Name = value" on its own line, in declaration
            // order.
            Assert.Equal("Name = Bracket" + nl + "Count = 2" + nl, ixremexLogger.GetLogFor(new { Name = "Bracket", Count = 2 }));
        }

        [Fact]
        public void U8_TransportMessageBindingForStreaming()
        {
            // Clock skew is unlimited and replay detection is off on both the client and the
            // service side. Messages of up to 524288000 bytes (500 × 1048576) are streamed over
            // https.
            var binding = (CustomBinding)WcfBinding.GetBinding_TransportMessage(useTcpStreaming: true);

            var security = binding.Elements.Find<TransportSecurityBindingElement>();
            Assert.Equal(TimeSpan.MaxValue, security.LocalClientSettings.MaxClockSkew);
            Assert.Equal(TimeSpan.MaxValue, security.LocalServiceSettings.MaxClockSkew);
            Assert.False(security.LocalClientSettings.DetectReplays || security.LocalServiceSettings.DetectReplays);
            var transport = binding.Elements.Find<HttpsTransportBindingElement>();
            Assert.Equal(524288000, transport.MaxReceivedMessageSize);
            Assert.Equal(System.ServiceModel.TransferMode.Streamed, transport.TransferMode);
            Assert.Equal("https", binding.Scheme);
        }

        [Fact]
        public void U9_PropertySnapshotRestoresAnotherObject()
        {
            var original = new Item { Count = 4, Width = 1.5, Name = "Bracket" };
            var copy = new Item();

            // The snapshot is taken from one object and set by property name on another. Only the
            // three properties given values are compared.
            foreach (var property in ObjectHelper.GetAllPrimitiveProperties(original, "Item"))
                ObjectHelper.SetPropertyValue(copy, property.PropertyName, property.PropertyValue);

            Assert.Equal(new object[] { 4, 1.5, "Bracket" }, new object[] { copy.Count, copy.Width, copy.Name });
        }
    }
}
