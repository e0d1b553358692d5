using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Utils;

namespace SwUtils
{
    public static partial class Utils
    {
        // Feature types of the tree that are not model geometry: sketches, reference geometry, folders, annotations.
        private static readonly HashSet<string> NonCutListFeatureTypes = new HashSet<string>
        {
            "profilefeature", "3dprofilefeature", "originprofilefeature", FEATURE_REF_PLANE, "refaxis", "refpoint", "coordsys",
            "commentsfolder", "favoritefolder", "historyfolder", "selectionsetfolder", "sensorfolder", "docsfolder",
            "detailcabinet", "materialfolder", "envfolder", "inkmarkupfolder", "eqnfolder", "blockfolder",
            "solidbodyfolder", "surfacebodyfolder", "cutlistfolder", "subweldfolder", "ftrfolder", "livesection"
        };

        /// <summary>
        /// The features of the document; with <paramref name="cutListItemsOnly"/> only those that make the part's
        /// bodies (the items of its cut list): sketches, reference geometry, folders and annotations are left out.
        /// </summary>
        public static IEnumerable<IFeature> GetAllFeatures(this IModelDoc2 doc, bool cutListItemsOnly, bool IncludeSubFeatures = true)
        {
            var features = doc.GetAllFeatures(IncludeSubFeatures);
            if (!cutListItemsOnly)
            {
                return features;
            }
            return features.Where(feat => !NonCutListFeatureTypes.Contains((feat.GetTypeName2() ?? "").ToLower())).ToList();
        }

        /// <summary>Every face of the solid bodies of the document.</summary>
        public static IEnumerable<Face2> GetAllFacesOnPart(IModelDoc2 doc)
        {
            if (doc == null)
            {
                return Enumerable.Empty<Face2>();
            }
            return doc.GetSolidBodiesFromDoc().SelectMany(body => body.GetFacesAsEnum()).OfType<Face2>().ToList();
        }

        /// <summary>Too big to be hardware of a machined assembly.</summary>
        public static bool IsHardwarePartTooBig(this IModelDoc2 doc)
        {
            return doc.IsHardwarePartTooBig(Interop.Interfaces.HardwareType.Machining);
        }

        /// <summary>
        /// The preview SolidWorks saved inside the document file (an OLE compound file with a "PreviewPNG" stream).
        /// It shows the configuration that was active when the file was saved, so it serves only for that one;
        /// null when there is none, and the caller renders the model instead.
        /// </summary>
        private static System.Drawing.Image getPreviewOle(IModelDoc2 doc, string configuration, SldWorks swApp)
        {
            try
            {
                var path = doc.GetPathName();
                if (string.IsNullOrEmpty(path) || !File.Exists(path) || doc.IGetActiveConfiguration()?.Name != configuration)
                {
                    return null;
                }
                var png = ReadOleStream(File.ReadAllBytes(path), "PreviewPNG");
                if (png == null)
                {
                    return null;
                }
                using (var stream = new MemoryStream(png))
                using (var image = System.Drawing.Image.FromStream(stream))
                {
                    return new System.Drawing.Bitmap(image);
                }
            }
            catch (Exception ex)
            {
                Log.Trace("No OLE preview for " + doc.GetTitle());
                Log.Trace(ex);
                return null;
            }
        }

        // Reads one stream of an OLE compound file (MS-CFB); null if the file is not one or has no such stream.
        private static byte[] ReadOleStream(byte[] file, string streamName)
        {
            var signature = new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };
            if (file.Length < 512 || !signature.SequenceEqual(file.Take(8)))
            {
                return null;
            }
            int sectorSize = 1 << BitConverter.ToUInt16(file, 0x1E);
            int miniSectorSize = 1 << BitConverter.ToUInt16(file, 0x20);
            uint miniCutoff = BitConverter.ToUInt32(file, 0x38);
            Func<uint, int> offset = sector => (int)((sector + 1) * sectorSize);

            // the FAT: its sectors are listed in the header's DIFAT and its continuation sectors
            var fatSectors = new List<uint>();
            for (int i = 0; i < 109; i++) fatSectors.Add(BitConverter.ToUInt32(file, 0x4C + i * 4));
            for (uint difat = BitConverter.ToUInt32(file, 0x44); difat < 0xFFFFFFFA && offset(difat) < file.Length;
                 difat = BitConverter.ToUInt32(file, offset(difat) + sectorSize - 4))
            {
                for (int i = 0; i < sectorSize / 4 - 1; i++) fatSectors.Add(BitConverter.ToUInt32(file, offset(difat) + i * 4));
            }
            var fat = new List<uint>();
            foreach (var sector in fatSectors.Where(s => s < 0xFFFFFFFA && offset(s) + sectorSize <= file.Length))
            {
                for (int i = 0; i < sectorSize / 4; i++) fat.Add(BitConverter.ToUInt32(file, offset(sector) + i * 4));
            }

            Func<uint, IList<uint>, int, Func<uint, int>, byte[], byte[]> readChain = (start, table, size, at, source) =>
            {
                var data = new List<byte>();
                for (uint s = start, n = 0; s < 0xFFFFFFFA && s < table.Count && n <= table.Count; s = table[(int)s], n++)
                {
                    int from = at(s), length = Math.Min(size, source.Length - from);
                    if (length <= 0) break;
                    var chunk = new byte[length];
                    Array.Copy(source, from, chunk, 0, length);
                    data.AddRange(chunk);
                }
                return data.ToArray();
            };

            var directory = readChain(BitConverter.ToUInt32(file, 0x30), fat, sectorSize, offset, file);
            byte[] miniStream = null;
            List<uint> miniFat = null;
            for (int e = 0; e + 128 <= directory.Length; e += 128)
            {
                int nameLength = BitConverter.ToUInt16(directory, e + 64);
                byte type = directory[e + 66];
                uint start = BitConverter.ToUInt32(directory, e + 116);
                uint size = BitConverter.ToUInt32(directory, e + 120);
                if (type == 5) // root: holds the mini stream
                {
                    miniStream = readChain(start, fat, sectorSize, offset, file);
                    var miniFatBytes = readChain(BitConverter.ToUInt32(file, 0x3C), fat, sectorSize, offset, file);
                    miniFat = Enumerable.Range(0, miniFatBytes.Length / 4).Select(i => BitConverter.ToUInt32(miniFatBytes, i * 4)).ToList();
                }
                string name = nameLength >= 2 ? Encoding.Unicode.GetString(directory, e, nameLength - 2) : "";
                if (type != 2 || name != streamName)
                {
                    continue;
                }
                var data = size < miniCutoff
                    ? readChain(start, miniFat, miniSectorSize, s => (int)(s * miniSectorSize), miniStream)
                    : readChain(start, fat, sectorSize, offset, file);
                return data.Take((int)size).ToArray();
            }
            return null;
        }
    }
}
