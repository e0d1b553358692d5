using System;
using System.Collections.Generic;
using System.Linq;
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
            // By default sub-features and assembly components are included, so the cut-list filter
            // applies to all of them.
            var features = doc.GetAllFeatures(IncludeSubFeatures);
            if (!cutListItemsOnly)
            {
                return features;
            }
            // Type names are lower-cased, with null taken as empty, before lookup, so the set's
            // entries must be lower case. ToList calls GetTypeName2 once here rather than on every
            // enumeration.
            return features.Where(feat => !NonCutListFeatureTypes.Contains((feat.GetTypeName2() ?? "").ToLower())).ToList();
        }

        /// <summary>Every face of the solid bodies of the document.</summary>
        public static IEnumerable<Face2> GetAllFacesOnPart(IModelDoc2 doc)
        {
            // A null document gives no faces. A document that is neither a part nor an assembly
            // throws in GetSolidBodiesFromDoc.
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
        /// The preview SolidWorks saved with the document for the configuration, as the OLE picture (IPictureDisp)
        /// GetPreviewBitmap gives an add-in; null when there is none, and the caller renders the model instead.
        /// </summary>
        private static System.Drawing.Image getPreviewOle(IModelDoc2 doc, string configuration, SldWorks swApp)
        {
            try
            {
                var picture = swApp.GetPreviewBitmap(doc.GetPathName(), configuration);
                // A null picture means the document has no saved preview.
                return picture == null ? null : OlePicture.ToImage(picture);
            }
            catch (Exception ex)
            {
                // A failure counts as no preview, so GetPreviewImage falls back to rendering the
                // model.
                Log.Trace("No OLE preview for " + doc.GetTitle());
                Log.Trace(ex);
                return null;
            }
        }

        // AxHost holds the conversion of an OLE picture to an Image (protected, hence the subclass)
        private sealed class OlePicture : System.Windows.Forms.AxHost
        {
            /// <summary>
            /// Private, and no instance is ever made; the class exists only to reach the static
            /// GetPictureFromIPicture.
            /// </summary>
            private OlePicture() : base("") { }
            internal static System.Drawing.Image ToImage(object picture) => GetPictureFromIPicture(picture);
        }
    }
}
