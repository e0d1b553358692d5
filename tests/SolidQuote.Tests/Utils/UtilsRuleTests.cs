/*
 * Pins down the branches the Utils helpers take: each name-parsing case, natural ordering, prefix
 * and suffix trimming, phone formats, unknown process types, zip detection and packing, stream
 * reading, each logger's file and entry layout, binding settings, and which properties a snapshot
 * keeps. The log checks find their files through UtilsJobTests.LogFile, and the snapshot check
 * reuses UtilsJobTests.Item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Channels;
using Utils;
using Xunit;

namespace SolidQuote.Tests.Utils
{
    // The rules and branches the Utils jobs rest on.
    public class UtilsRuleTests
    {
        [Theory]
        [InlineData("Part A desc.SLDPRT", "Part", "A", "desc")]            // no "rev": first word after the name is the revision
        [InlineData("Bracket.SLDPRT", "Bracket", "", "")]                  // nothing to split
        [InlineData("Plate rev ABCDE cut.dxf", "Plate", "", "ABCDE-cut")]  // revision longer than 4: print description
        [InlineData("Hinge-rev-C-bent.step", "Hinge", "", "C-bent")]       // "rev-": print description
        [InlineData("PN-1234 REV 3.step", "PN-1234", "3", "")]             // "rev" in any case
        public void NameParserBranches(string file, string name, string revision, string description)
        {
            // Any extension (.SLDPRT, .dxf, .step) is dropped. Spaces and dashes both separate
            // words, and the words of a description come back joined by dashes, as in "ABCDE-cut".
            var parts = NameParser.ParseName(file);

            Assert.Equal(new[] { name, revision, description }, new[] { parts.Name, parts.Revision, parts.PrintDescription });
        }

        [Theory]
        [InlineData("file2", "file10", -1)]   // numbers compare by value
        [InlineData("file", "file1", -1)]     // a prefix comes first
        [InlineData("a10b2", "a10b10", -1)]   // chunk by chunk
        [InlineData("beta", "Alpha", 1)]
        [InlineData("PART1", "part1", 0)]     // case is ignored
        public void NaturalStringComparerOrder(string x, string y, int sign)
        {
            // Only the sign of Compare is checked, not its size.
            Assert.Equal(sign, Math.Sign(new StringUtils.NaturalStringComparer().Compare(x, y)));
        }

        [Fact]
        public void MakeStartAndEndWithRemoveEveryRepeat()
        {
            // With false, no "/" is added back: every leading "/" is stripped from "//a/b".
            Assert.Equal("a/b", "//a/b".MakeStartWith("/", false));
            // Repeats at the end are stripped too, so "binbin" loses both copies.
            Assert.Equal("/opt/app/", "/opt/app/binbin".MakeEndWith("bin", false));
            // The match is case-sensitive unless caseSensitive is false, so "BIN" is left alone
            // here.
            Assert.Equal("/opt/app/BIN", "/opt/app/BIN".MakeEndWith("bin", false));
            Assert.Equal("/opt/app/", "/opt/app/BIN".MakeEndWith("bin", false, caseSensitive: false));
            // With true and a case-insensitive match, "/opt/app/BIN" comes back unchanged.
            Assert.Equal("/opt/app/BIN", "/opt/app/BIN".MakeEndWith("bin", true, caseSensitive: false));
        }

        [Fact]
        public void PhoneNumberDefaultFormat()
        {
            // An empty mask gives the (###) ###-#### form for ten digits. Input with no digits
            // gives an empty string.
            Assert.Equal("(555) 123-4567", StringUtils.formatPhoneNumber("555.123.4567", ""));
            Assert.Equal("", StringUtils.formatPhoneNumber("n/a", ""));
        }

        [Fact]
        public void UnknownProcessTypesThrow()
        {
            // Both directions throw a plain Exception whose message names the bad value. 0 has no
            // display name.
            Assert.Equal("Unknown process type Laser", Assert.Throws<Exception>(() => "Laser".ToEnumString()).Message);
            Assert.Equal("Unknown process type 0", Assert.Throws<Exception>(() => ((ProcessType)0).ToDisplayString()).Message);
        }

        [Fact]
        public void TryToZipOneFileAsIsSeveralAsArchive()
        {
            var one = new byte[] { 1, 2, 3 };
            // A single file comes back as the very same array, not zipped. Assert.Same checks
            // reference identity.
            Assert.Same(one, ZipArchive.TryToZip(new Dictionary<string, byte[]> { { "a.step", one } }));

            // Two files are packed into an archive, and unzipping it gives back both names, spaces
            // included, with their bytes.
            var zip = ZipArchive.TryToZip(new Dictionary<string, byte[]> { { "a.step", one }, { "b rev 2.step", new byte[] { 4 } } });
            var files = ZipArchive.TryToUnZip(zip);
            Assert.Equal(new[] { "a.step", "b rev 2.step" }, files.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal(one, files["a.step"]);
        }

        [Fact]
        public void NonZipBytesAreNoArchive()
        {
            var bytes = System.Text.Encoding.ASCII.GetBytes("ISO-10303-21;");

            Assert.False(ZipArchive.IsAnArchive(bytes));
            // IsAnArchive answers false on text, while TryToUnZip throws FileFormatException on
            // the same bytes.
            Assert.Throws<FileFormatException>(() => ZipArchive.TryToUnZip(bytes));
        }

        [Fact]
        public void ReadStreamReadsTheRestAndClosesTheStream()
        {
            var stream = new MemoryStream(new byte[] { 1, 2, 3, 4, 5 });
            // One byte is read first, so ReadStream must return from the current position, not
            // from the start.
            stream.ReadByte();

            Assert.Equal(new byte[] { 2, 3, 4, 5 }, stream.ReadStream());
            // CanRead being false shows that ReadStream closed the stream.
            Assert.False(stream.CanRead);
        }

        [Theory]
        [InlineData(LoggerType.WEB, MessageType.Info, "Info", "WEB")]
        [InlineData(LoggerType.BLL, MessageType.Error, "Error", "BLL")]
        [InlineData(LoggerType.SendingEmail, MessageType.Info, "Info", "SendingEmail")]
        [InlineData(LoggerType.Traces, MessageType.Error, "Error", "Traces")]
        [InlineData(LoggerType.Client, MessageType.Error, "Error", "Client")]
        [InlineData(LoggerType.Pricing, MessageType.Info, "Info", "Pricing")]
        public void LogFilePerLoggerAndMessageType(LoggerType logger, MessageType type, string folder, string name)
        {
            var message = "entry " + Guid.NewGuid();

            // Each entry is a line of dashes, a Timestamp line, a Message line and dashes again.
            // Matches finds it anywhere in the file, which other runs may also have written to.
            ixremexLogger.Write(message, logger, type);

            var nl = Environment.NewLine;
            Assert.Matches("----------" + nl + "Timestamp: [^\r\n]+" + nl + "Message: " + message + nl + "----------" + nl,
                File.ReadAllText(UtilsJobTests.LogFile(folder, name)));
        }

        [Fact]
        public void WcfBindingsAsMonoGivesThem()
        {
            // BasicHttpBinding refuses Message security with UserName credentials; the code asks for it.
            Assert.Throws<InvalidOperationException>(() => WcfBinding.GetBinding_Message());

            // The transport binding has no security element and buffers its transfers, unlike the
            // streaming variant.
            var transport = (CustomBinding)WcfBinding.GetBinding_Transport();
            Assert.Null(transport.Elements.Find<SecurityBindingElement>());
            Assert.Equal(System.ServiceModel.TransferMode.Buffered, transport.Elements.Find<HttpsTransportBindingElement>().TransferMode);

            // The binding is plain http with an unlimited receive timeout.
            var http = WcfBinding.GetBinding_Unsecure();
            Assert.Equal(new object[] { "http", TimeSpan.MaxValue }, new object[] { http.Scheme, http.ReceiveTimeout });

            // The given timeout sets open, close and send, while receive stays unlimited. Messages
            // of up to 104857600 bytes (100 × 1048576) are accepted.
            var tcp = (CustomBinding)WcfBinding.GetTCPBinding_Unsecure(TimeSpan.FromSeconds(7));
            Assert.Equal(new[] { TimeSpan.FromSeconds(7), TimeSpan.FromSeconds(7), TimeSpan.FromSeconds(7), TimeSpan.MaxValue },
                new[] { tcp.OpenTimeout, tcp.CloseTimeout, tcp.SendTimeout, tcp.ReceiveTimeout });
            Assert.Equal(104857600, tcp.Elements.Find<TcpTransportBindingElement>().MaxReceivedMessageSize);
        }

        [Fact]
        public void SnapshotTakesSetPrimitivesAndStringsOnly()
        {
            // Note is null, Made is a DateTime and Process is an enum, while Width is left unset
            // at 0.
            var item = new UtilsJobTests.Item { Count = 2, Name = "Bracket", Note = null, Made = DateTime.Now, Process = ProcessType.Machining };

            var properties = ObjectHelper.GetAllPrimitiveProperties(item, "QuoteItem");

            // Only Count, Width and Name come back, in declaration order, with their types' full
            // names. The unset Width is kept as 0, the null Note is not, and the DateTime and the
            // enum are left out.
            Assert.Equal(new[] { "Count:System.Int32:2", "Width:System.Double:0", "Name:System.String:Bracket" },
                properties.Select(p => p.PropertyName + ":" + p.PropertyType + ":" + p.PropertyValue));
            Assert.All(properties, p => Assert.Equal("QuoteItem", p.OriginalClassName));
            // SetPropertyValue converts the string "2.5" to the double type of Width.
            ObjectHelper.SetPropertyValue(item, "Width", "2.5");
            Assert.Equal(2.5, item.Width);
        }
    }
}
