/*
 * Exercises TempFileHelper on copies of the sample models in a fresh temporary folder. The tests
 * pack an assembly with its part into a zip and copy each document. They also refuse a document
 * whose file is gone, pack a part as STEP and reopen it as a native part on a second host, and
 * rewrite the STEP schema line. Copies creates the folder and records it in dir, which Dispose
 * deletes recursively. xUnit builds the class anew for each test, so each test gets its own
 * folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorks.StandIn;
using SwUtils;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    // S9: the files of a quote - the document packed or copied into a storage folder with its preview, STEP files
    // opened and saved as SolidWorks documents.
    public class QuoteFilesTests : IDisposable
    {
        private string dir;

        public void Dispose() => Directory.Delete(dir, true);

        // copies of the sample models (cleaning must never touch the originals) and an empty storage folder
        private string Copies(out string storage)
        {
            dir = Path.Combine(Path.GetTempPath(), "s9_" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            foreach (var name in new[] { "block_with_hole.xml", "s9_assembly.xml" })
                File.Copy(Models.PathOf(name), Path.Combine(dir, name));
            storage = Directory.CreateDirectory(Path.Combine(dir, "storage")).FullName;
            return dir;
        }

        [Theory]
        [InlineData("31.1.0")]   // Pack and Go
        [InlineData("24.1.0")]   // each document saved and zipped by ZipArchive
        public void PackFilesToTempZipsAssemblyWithItsPartBesideThePreview(string revision)
        {
            var app = Host.Start(revision);
            Copies(out var storage);
            var helper = new TempFileHelper(app, Models.OpenFile(app, Path.Combine(dir, "s9_assembly.xml")), ".zip", ".png", storage);
            // The preview is written when the helper is built, so its image can be read straight
            // away.
            using (var preview = Image.FromFile(helper.QuoteImagePath))
                Assert.Equal(new Size(600, 400), preview.Size);

            // Assert.Single returns the only entry, and its file must be the helper's
            // QuoteStepFilePath even though it is a zip.
            var zip = Assert.Single(helper.PackFilesToTemp()).TempFileName;
            Assert.Equal(helper.QuoteStepFilePath, zip);
            using (var archive = ZipFile.OpenRead(zip))
                Assert.Subset(archive.Entries.Select(e => e.Name).ToHashSet(), new[] { "s9_assembly.xml", "block_with_hole.xml" }.ToHashSet());

            helper.CleanTempFiles();
            Assert.Empty(Directory.GetFileSystemEntries(storage));
            // Cleaning empties the storage folder but leaves the copied documents it packed.
            Assert.True(File.Exists(Path.Combine(dir, "s9_assembly.xml")) && File.Exists(Path.Combine(dir, "block_with_hole.xml")));
        }

        [Fact]
        public void CopyFilesToTempCopiesEachDocumentOnceAndCleanLeavesNothing()
        {
            var app = Host.Start();
            Copies(out var storage);
            var helper = new TempFileHelper(app, Models.OpenFile(app, Path.Combine(dir, "s9_assembly.xml")), ".zip", ".png", storage);

            var files = helper.CopyFilesToTemp().ToList();
            // The assembly comes first, then its part, each once.
            Assert.Equal(new[] { "s9_assembly.xml", "block_with_hole.xml" }, files.Select(f => Path.GetFileName(f.OriginalFileName)));
            Assert.All(files, f => Assert.Equal(File.ReadAllText(Path.Combine(dir, Path.GetFileName(f.OriginalFileName))), File.ReadAllText(f.TempFileName)));

            helper.CleanTempFiles();
            Assert.Empty(Directory.GetFileSystemEntries(storage));
        }

        [Fact]
        public void DocumentWithoutItsFileIsRefused()
        {
            var app = Host.Start();
            Copies(out var storage);
            var doc = Models.OpenFile(app, Path.Combine(dir, "block_with_hole.xml"));
            // The document stays open while its file is deleted under it.
            File.Delete(doc.GetPathName());

            Assert.Equal("Unable to find document", Assert.Throws<Exception>(() => new TempFileHelper(app, doc, ".step", ".png", storage)).Message);
            // A refused document leaves nothing behind in the storage folder.
            Assert.Empty(Directory.GetFileSystemEntries(storage));
        }

        // the server's side: the STEP file sent opened and saved as a SolidWorks part
        [Fact]
        public void StepFileOfPartOpensAndSavesAsSldprt()
        {
            var app = Host.Start();
            Copies(out var storage);
            var helper = new TempFileHelper(app, Models.OpenFile(app, Path.Combine(dir, "block_with_hole.xml")), ".step", ".png", storage);
            var step = Assert.Single(helper.PackStepToTemp()).TempFileName;

            // A second, separate host opens the STEP file, as the server does.
            var server = Host.Start();
            var doc = server.OpenStepFile(step);
            Assert.Equal(swDocumentTypes_e.swDocPART, doc.SaveNativeToDir(step));
            // The native file keeps the STEP file's folder and name, with the .SLDPRT extension.
            var native = Path.ChangeExtension(step, ".SLDPRT");
            Assert.Equal(native, doc.GetPathName());
            // The reopened part must have the same size as the part that was exported.
            Assert.Equal(app.IActiveDoc2.GetPartSize(), Models.OpenFile(Host.Start(), native).GetPartSize());
        }

        // SolidWorks is asked for the configuration schema only in the header, not in the data further down
        [Fact]
        public void StepSchemaReplacedOnlyInTheFirst100Lines()
        {
            var app = Host.Start();
            Copies(out var storage);
            var step = Assert.Single(new TempFileHelper(app, Models.OpenFile(app, Path.Combine(dir, "block_with_hole.xml")), ".step", ".png", storage).PackStepToTemp()).TempFileName;
            var lines = File.ReadAllLines(step).ToList();
            int header = lines.FindIndex(l => l.StartsWith("FILE_SCHEMA "));
            var late = "FILE_SCHEMA (('AP242_MANAGED_MODEL_BASED_3D_ENGINEERING_MIM_LF'));";
            lines.InsertRange(lines.IndexOf("DATA;") + 1, new[] { "<!--" }.Concat(Enumerable.Repeat("", 100)).Concat(new[] { late, "-->" }));
            File.WriteAllLines(step, lines);

            // Opening the file rewrites it on disk, so it is read again for the checks.
            Assert.NotNull(Host.Start().OpenStepFile(step));
            lines = File.ReadAllLines(step).ToList();
            Assert.True(header < 100 && lines.IndexOf(late) >= 100);
            // Only the header's schema line changes; the late one is still found unchanged.
            Assert.Equal("FILE_SCHEMA (('CONFIG_CONTROL_DESIGN'));", lines[header]);
        }

        // a preview of a part known only through an assembly shows it, then closes it again
        [Fact]
        public void PreviewOfHiddenPartClosesItAgain()
        {
            var app = Host.Start();
            var assembly = Models.OpenFile(app, Path.Combine(Copies(out _), "s9_assembly.xml"));
            // The first component's document is open only through the assembly, so it is not
            // visible.
            var part = ((IComponent2)((object[])((IAssemblyDoc)assembly).GetComponents(true))[0]).IGetModelDoc();
            Assert.False(part.Visible);

            using (var image = part.GetPreviewImage(app))
                Assert.Equal(new Size(600, 400), image.Size);
            Assert.False(part.Visible);
            Assert.Same(assembly, app.IActiveDoc2);
            // After the preview, the assembly is still active and is the only visible document.
            Assert.Equal(new object[] { assembly }, ((object[])app.GetDocuments()).Cast<IModelDoc2>().Where(d => d.Visible));
        }
    }
}
