/*
 * Stages a SolidWorks document into a storage folder under random names so the copies can be used
 * elsewhere, and later removes them. The constructor requires the document to exist on disk, picks
 * the shared QuoteStepFilePath and writes a PNG preview beside it. One of PackFilesToTemp,
 * PackStepToTemp or CopyFilesToTemp then writes the document, and for assemblies its components,
 * and replaces SavedFiles with the TempFile records it produced. CleanTempFiles reads SavedFiles
 * and the preview path to delete everything, so it belongs after the pack or copy call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Utils;
using File = System.IO.File;
using Path = System.IO.Path;

namespace SwUtils
{
    public class TempFileHelper
    {
        /// <summary>
        /// Read only for the version lookups in PackAssemblyFiles and CopyAssemblyFiles.
        /// </summary>
        private SldWorks mSldWorks;
        private IModelDoc2 mDoc;
        /// <summary>
        /// Folder that receives every temporary file; getRandomName checks for name clashes only in
        /// this folder.
        /// </summary>
        private string mStoragePath;

        public string StepFileExtension { get; set; }
        public string PreviewImageExtension { get; set; }
        public string QuoteStepFilePath { get; set; }
        public string QuoteImagePath { get; set; }
        /// <summary>
        /// Each pack or copy call replaces this list rather than adding to it; it stays null until
        /// one of them runs, and CleanTempFiles tolerates that.
        /// </summary>
        public List<TempFile> SavedFiles { get; protected set; }

        private const string ZIP_EXTENSION = ".zip";

        public TempFileHelper(
            SldWorks sldWorks,
            IModelDoc2 doc,
            string stepFileExtension,
            string previewImageExtension,
            string storagePath)
        {
            this.mSldWorks = sldWorks;
            this.mDoc = doc;
            this.mStoragePath = storagePath;
            this.StepFileExtension = stepFileExtension;
            this.PreviewImageExtension = previewImageExtension;

            // Logs and throws when the path is empty or no file exists there. The image path
            // appends the image extension to the full step path, e.g. abcd1234.x1y plus .step
            // gives abcd1234.x1y.step, and the preview becomes abcd1234.x1y.step.png.
            if (File.Exists(doc.GetPathName()))
            {
                QuoteStepFilePath = Path.Combine(storagePath, getRandomName() + stepFileExtension);
                QuoteImagePath    = QuoteStepFilePath + previewImageExtension;

                savePreviewImage(sldWorks, doc, QuoteImagePath);
            }
            else
            {
                Log.Trace("TempFileHelper::TempFileHelper - Unable to find document");
                throw new Exception("Unable to find document");
            }
        }

        protected void CopyPartFile(IModelDoc2 doc)
        {
            // SaveAs4 with the Copy option writes to QuoteStepFilePath while the open document
            // keeps its own path; the returned error and warning codes are not inspected.
            int dummyErrors=0, dummyWarnings=0;

            doc.SaveAs4(
                this.QuoteStepFilePath, 
                (int)swSaveAsVersion_e.swSaveAsCurrentVersion, 
                (int)swSaveAsOptions_e.swSaveAsOptions_Copy, 
                ref dummyErrors, 
                ref dummyWarnings);

            this.SavedFiles = new List<TempFile>
            {
                new TempFile(doc.GetPathName(), QuoteStepFilePath)
            };
        }

        protected void PackAssemblyFiles(IModelDoc2 doc)
        {
            // A dirty assembly is saved first, together with its referenced documents, so the
            // packed files match what is open.
            int options = (int)swSaveAsOptions_e.swSaveAsOptions_Silent |
                          (int)swSaveAsOptions_e.swSaveAsOptions_SaveReferenced;
            int status       = 0;
            int saveErrors   = 0;

            if (doc.GetSaveFlag())
            {
                doc.Save3(options, ref status, ref saveErrors);
            }

            var version = Utils.GetVersion(mSldWorks);
            this.SavedFiles =new List<TempFile>();
            // The version picks the packing route: below 19.0, or above 23.0 and below 24.2,
            // components are zipped one by one; e.g. 23.1 zips, while 19.5, 23.0 and 24.2 use Pack
            // and Go.
            if (version < new Version(19, 0) || (version > new Version(23, 0) && version < new Version(24, 2)))
            {
                using (var zipper = new ZipArchive(this.QuoteStepFilePath))
                {
                    packDocument(doc, zipper);

                    this.SavedFiles.Add(new TempFile(doc.GetPathName(), QuoteStepFilePath));

                    var usedFiles = new List<string>();

                    // Suppressed components are skipped and names are compared lower-cased, so a
                    // file used by several components is packed once.
                    foreach (IComponent2 c in (doc as IAssemblyDoc).GetComponents(false) as object[])
                    {
                        if (!c.IsSuppressed())
                        {
                            ModelDoc2 model = c.IGetModelDoc();

                            string name = Path.GetFileName(model.GetPathName());
                            
                            if (!usedFiles.Contains(name.ToLower()))
                            {
                                usedFiles.Add(name.ToLower());
                                packDocument(model, zipper);
                            }
                        }
                    }
                }
            }
            else
            {
                PackAndGo pack =  doc.Extension.GetPackAndGo();
                Log.Trace("Pack and go doc number : " + pack.GetDocumentNamesCount());
                object documentNames;
                pack.GetDocumentNames(out documentNames);
                if (documentNames is string[])
                {
                    foreach (string f in documentNames as string[])
                    {
                        // Each name from Pack and Go is resolved against the main document's
                        // folder before it is added back as an external document; the main
                        // document itself is added last.
                        string directory = Path.GetDirectoryName(doc.GetPathName());
                        pack.AddExternalDocuments(ObjectArrayToBStrWrapperArray(new object[]{Path.Combine(directory, f)}));
                        Log.Trace(f);
                    }

                    Log.Trace("Adding external document");
                    pack.AddExternalDocuments(ObjectArrayToBStrWrapperArray(new object[]{doc.GetPathName()})); 
                }
                else
                {
                    Log.Trace("Failed to get names");
                }
                // Pack and Go writes its output to QuoteStepFilePath, and that single path is
                // recorded against the main document.
                pack.SetSaveToName(true, this.QuoteStepFilePath);
                doc.Extension.SavePackAndGo(pack);
                this.SavedFiles.Add(new TempFile(doc.GetPathName(), QuoteStepFilePath));
            }

            this.SavedFiles = this.SavedFiles.ToList();
        }

        protected void CopyAssemblyFiles(IModelDoc2 doc)
        {
            // Only the Silent flag is set here, so a dirty assembly is saved without the
            // SaveReferenced flag that PackAssemblyFiles uses.
            int options = (int)swSaveAsOptions_e.swSaveAsOptions_Silent;
            int status          = 0;
            int saveErrors      = 0;

            if (doc.GetSaveFlag())
            {
                doc.Save3(options, ref status, ref saveErrors);
            }

            Utils.GetVersion(mSldWorks);
            this.SavedFiles = new List<TempFile>();

            //Store main assembly file
            string filename         = Path.GetFileName(doc.GetPathName());
            string extension        = Path.GetExtension(filename);
            // The main assembly is copied under a random name that keeps its extension, and it is
            // recorded with its full original path; File.Copy overwrites an existing target.
            string tempFile         = Path.Combine(mStoragePath, getRandomName() + extension);
            File.Copy(doc.GetPathName(), tempFile, true);
            this.SavedFiles.Add(new TempFile(doc.GetPathName(),tempFile));

            foreach (IComponent2 c in (doc as IAssemblyDoc).GetComponents(false) as object[])
            {
                if (!c.IsSuppressed())
                {
                    ModelDoc2 model = c.IGetModelDoc();
                    string path     = model.GetPathName();
                    filename        = Path.GetFileName(path);
                    extension       = Path.GetExtension(filename);
                    
                    // Components are recorded by bare file name, and this case-insensitive check
                    // against OriginalFileName stops a component file from being copied twice.
                    if(!SavedFiles.Any(f=>string.Equals(f.OriginalFileName, filename, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        tempFile = Path.Combine(mStoragePath, getRandomName() + extension);
                        File.Copy(model.GetPathName(), tempFile, true);
                        this.SavedFiles.Add(new TempFile(filename, tempFile));
                    }
                }
            }

            this.SavedFiles = this.SavedFiles.ToList();
        }

        public IEnumerable<TempFile> PackFilesToTemp()
        {
            // Only parts take the single-file route; every other document type goes through
            // assembly packing.
            if (mDoc.GetType() == (int)swDocumentTypes_e.swDocPART)
            {
                CopyPartFile(mDoc);
            }
            else
            {
                PackAssemblyFiles(mDoc);
            }

            return SavedFiles;
        }

        public IEnumerable<TempFile> PackStepToTemp()
        {
            int        errors      = 0, dummyWarnings = 0;

            // Unlike CopyPartFile, this goes through Extension.SaveAs and does not branch on
            // document type; the single result replaces SavedFiles.
            mDoc.Extension.SaveAs(
                this.QuoteStepFilePath,
                (int)swSaveAsVersion_e.swSaveAsCurrentVersion, 
                (int)swSaveAsOptions_e.swSaveAsOptions_Copy, 
                null, 
                ref errors, 
                ref dummyWarnings);

            this.SavedFiles = new List<TempFile>
            {
                new TempFile(mDoc.GetPathName(), QuoteStepFilePath)
            };

            return this.SavedFiles;
        }

        public IEnumerable<TempFile> CopyFilesToTemp()
        {
            // Uses the same dispatch as PackFilesToTemp, but assemblies are copied file by file
            // instead of packed.
            if (mDoc.GetType() == (int)swDocumentTypes_e.swDocPART)
            {
                CopyPartFile(mDoc);
            }
            else
            {
                CopyAssemblyFiles(mDoc);
            }

            return this.SavedFiles;
        }

        protected string getRandomName()
        {
            // Retries until neither the step name nor its preview name exists. On the 201st
            // attempt (i reaching 201) it logs and returns that name even if it clashes.
            int    i            =0;
            string path         = mStoragePath;
            while (true)
            {
                i++;
                string name = Path.GetRandomFileName();

                if (!File.Exists(Path.Combine(path, name + StepFileExtension)) &&
                    !File.Exists(Path.Combine(path, name + StepFileExtension + PreviewImageExtension)))
                {
                    return name;
                }

                if (i > 200)
                {
                    Log.Trace("TempFileHelper::getRandomName() - Something went wrong");
                    return name;
                }
            }
        }

        protected void savePreviewImage(SldWorks sldWorks, IModelDoc2 doc, string imagePath)
        {
            // The image is saved as PNG whatever PreviewImageExtension says, and the using block
            // disposes it after saving.
            using (var image = Utils.GetPreviewImage(doc, sldWorks, null))
                image.Save(imagePath, System.Drawing.Imaging.ImageFormat.Png);
        }



        private void packDocument(IModelDoc2 doc, ZipArchive zip)
        {
            try
            {
                int errors = 0, warnings=0;
                string fileName = Path.GetFileName(doc.GetPathName());
                fileName = fixFileName(fileName);
                // Temporary copies get .tmp plus the native extension, e.g.
                // abcd1234.x1y.tmp.sldprt; a document that is neither a part nor an assembly
                // returns without being added.
                string tempPath = Path.Combine(this.mStoragePath, this.getRandomName() + ".tmp");

                if (doc is IPartDoc)
                {
                    tempPath += ".sldprt";
                }
                else if (doc is IAssemblyDoc)
                {
                    tempPath += ".sldasm";
                }
                else
                {
                    return;
                }

                int options = (int)swSaveAsOptions_e.swSaveAsOptions_Silent |
                              (int)swSaveAsOptions_e.swSaveAsOptions_Copy |
                              (int)swSaveAsOptions_e.swSaveAsOptions_AvoidRebuildOnSave;
                // Saves a silent copy without rebuilding to the temp path, adds it to the archive
                // under the cleaned name, then deletes the temp file.
                doc.Extension.SaveAs(tempPath, 0, options, null, ref errors, ref warnings);
                zip.AddFile(tempPath, fileName);
                File.Delete(tempPath);
                 
            }
            catch (Exception ex)
            {
                // Failures are logged with the document title and rethrown, which ends the whole
                // zip pass.
                Log.Trace("Failed to pack " + doc.GetTitle());
                Log.Trace(ex);
                throw;
            }
        }


        private string fixFileName(string name)
        {
            // Every character other than an ASCII letter, digit or dot becomes an underscore, so
            // the length is unchanged; e.g. "My Part#1.sldprt" gives "My_Part_1.sldprt".
            var expression = new Regex("[0-9A-Za-z.]");
            string newName = "";
            foreach (var character in name)
            {
                if (expression.IsMatch(character.ToString()))
                    newName += character.ToString();
                else
                    newName += "_";
            }

            return newName;
        }

        public BStrWrapper[] ObjectArrayToBStrWrapperArray(object[] SwObjects)
        {
            // Each element must be a string or the cast throws; a one-element input has upper
            // bound 0 and yields one wrapper.
            int UpperBound = SwObjects.GetUpperBound(0);
            BStrWrapper[] BStrWrapArray = new BStrWrapper[UpperBound + 1];
            for(int i=0 ; i<UpperBound +1; i++)
            {
                BStrWrapArray[i] = new BStrWrapper((string) SwObjects[i]);
            }
            return BStrWrapArray;
        }

        public void CleanTempFiles()
        {
            // Deletes each recorded temporary copy, then the preview image; deletion errors are
            // swallowed in both places.
            foreach (TempFile f in SavedFiles ?? Enumerable.Empty<TempFile>())
            {
                f.Delete();
            }

            try
            {
                if (File.Exists(QuoteImagePath))
                {
                    File.Delete(QuoteImagePath);
                }
            }
            catch
            {
            }

        }
    }
}
