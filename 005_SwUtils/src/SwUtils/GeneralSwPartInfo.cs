/*
 * Base for part-document wrappers that collects hole-wizard holes and silkscreen colors from a
 * feature list for later queries. Derived classes call ParseHoles and ParseSilkScreen with the
 * part's features; each call rebuilds the matching collection rather than adding to it. Holes come
 * from direct hole-wizard features and from hole-wizard features inside mirror patterns, then
 * oversized ones are dropped.
 */
using Interop.Interfaces;
using System;
using SolidWorks.Interop.sldworks;
using System.Collections.Generic;
using Utils;
using System.Windows.Media.Media3D;
using System.Linq;
using Interop;

namespace SwUtils
{
    public abstract class GeneralSwPartInfo : swDocInfo, IPartInfo
    {
        protected List<swHoleSet> mWizardHoles;

        public abstract Size3D FormedSize { get; }

        public IEnumerable<swHoleSet> SwHoles => mWizardHoles;

        public virtual IEnumerable<IHole> Holes
        {
            get
            {
                if (SwHoles != null)
                {
                    return SwHoles.OfType<IHole>();
                }
                // With no parsed hole list, callers get an empty sequence instead of null.
                return new IHole[] { }.AsEnumerable<IHole>(); //return empty array
            }
        }

        public bool Excluded { get; set; }

        public string[] SilkScreenColors => mSilkScreenColors;

        private string[] mSilkScreenColors = new string[] { };

        public GeneralSwPartInfo(SldWorks swApp, IModelDoc2 document, IComponent2 comp)
            : base(swApp, document, comp)
        {
            Component = comp;
            SwApp = swApp;

            mWizardHoles = new List<swHoleSet>();
        }

        protected void ParseHoles(IEnumerable<IFeature> features, ProcessType processType)
        {
            // Resetting first keeps a repeated call from duplicating holes found by an earlier
            // call.
            mWizardHoles = new List<swHoleSet>();
            //Takes all the HoleWzds from the list of features
            foreach (var feat in features.Where(feat => feat.GetTypeName2().ToLower() == "holewzd" && !feat.IsSuppressedCurrent() && !feat.HasSupressedParent(0)))
            {
                parseHoleWizardFeature(feat, processType);
            }
            //Parse Mirrored features
            foreach (var feat in features.Where(feat => feat.GetTypeName2().ToLower() == "mirrorpattern" && !feat.IsSuppressedCurrent() && !feat.HasSupressedParent(0)))
            {
                parseMirrorFeature(feat, processType);
            }

            // Keeps only holes whose diameter is under twice the maximum radius; a hole exactly at
            // that size is dropped too.
            mWizardHoles = mWizardHoles.Where(hole => hole.Diameter < 2 * Utils.MAXIMUM_HOLE_RADIUS).ToList();

        }

        private void parseMirrorFeature(IFeature feature, ProcessType processType)
        {
            // Inner features are checked only for their own suppression, not for a suppressed
            // parent as the top-level filters do.
            foreach (IFeature innerFeature in ((feature.GetDefinition() as IMirrorPatternFeatureData).PatternFeatureArray as object[]))
            {
                // Holewzds were found - mapping to SwHoleSets.
                if (innerFeature.GetTypeName2().ToLower() == "mirrorpattern" && !innerFeature.IsSuppressedCurrent())
                {
                    // A nested mirror pattern is walked two times, so each hole it holds is added
                    // twice.
                    for (int i = 0; i < 2; i++)
                    {
                        parseMirrorFeature(innerFeature, processType);
                    }
                }
                else if (innerFeature.GetTypeName2().ToLower() == "holewzd" && !innerFeature.IsSuppressedCurrent())
                {
                    parseHoleWizardFeature(innerFeature, processType);
                }
                else
                {
                    // Mirrored features that are neither holes nor mirrors add nothing and are
                    // only logged.
                    LogInformationHandler("Unknown feature is mirrored " + innerFeature.GetTypeName2());
                }
            }
        }

        private void parseHoleWizardFeature(IFeature feat, ProcessType processType)
        {
            var dataHoles = feat.GetDefinition() as WizardHoleFeatureData2;
            mWizardHoles.Add(new swHoleSet(dataHoles, feat, processType));
        }

        protected void ParseSilkScreen(IEnumerable<IFeature> features)
        {
            // The array is replaced wholesale; before any call it stays empty.
            mSilkScreenColors = features.ParseSilkScreen().ToArray();
        }
    }
}
