/*
 * Adds the sheet-metal parts of the part analysis: holes are parsed as sheet metal, each weld bead
 * feature adds one welded corner and its length, cross breaks are coloured and photographed for
 * the design-issue images, and PrintInfo logs the parsed values. parseWeldedCorner fills the
 * welded-corner list and running length that WeldedCorners, WeldedCornersLength and PrintInfo
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolidWorks.Interop.sldworks;
using Utils;

namespace SwUtils
{
    public partial class IxremexPartInfo
    {
        /// <summary>
        /// Grows only in parseWeldedCorner, and only when the bead's length was measured, so the
        /// count and the total length always describe the same beads.
        /// </summary>
        private readonly List<IFeature> mWeldedCorners = new List<IFeature>();

        /// <summary>Number of welded corners of the part.</summary>
        public int WeldedCorners => mWeldedCorners.Count;

        /// <summary>Total length of the welded corners (metres): the longest edge of each weld bead.</summary>
        public double WeldedCornersLength { get; private set; }

        private void ParseHoles(IEnumerable<IFeature> features)
        {
            ParseHoles(features, ProcessType.SheetMetal);
        }

        private void parseWeldedCorner(IFeature smWeldBeadFeature)
        {
            try
            {
                // A result of GetFaces that is not an array counts as no faces; a bead with no
                // edges still counts as a corner, adding 0 to the length.
                var faces = (smWeldBeadFeature.GetFaces() as object[] ?? new object[0]).OfType<IFace2>();
                var edges = faces.SelectMany(face => face.GetEdgesAsEnum()).ToList();
                // Each bead adds only its longest edge: edges of 0.05 m and 0.02 m add 0.05 m.
                double length = edges.Count == 0 ? 0 : edges.Max(edge => edge.GetLength(SwApp));
                mWeldedCorners.Add(smWeldBeadFeature);
                WeldedCornersLength += length;
            }
            catch (Exception e)
            {
                // A failing bead is logged and left out of both the count and the length.
                LogWithInfo("Unable to parse welded corner " + smWeldBeadFeature.Name);
                LogWithInfo(e);
            }
        }

        public void TakeCrossBreakPictures(ref SldWorks swApp)
        {
            // With images disabled nothing is selected, coloured or reset.
            if (!EnableDfmImages) return;
            bool itemFound = false;
            ((IModelDoc2)this.SwApp.IActiveDoc2).ClearSelection2(true);
            var allFeats = Utils.GetAllFeatures(this.SwModelDoc, cutListItemsOnly: true);
            int i = 0;
            foreach (var item in allFeats)
            {
                // Every cross break gets coloured, but the pictures are taken once, after the
                // loop, showing all of them together.
                if (item.GetTypeName2().ToLower() == Utils.FEATURE_CROSS_BREAK)
                {
                    this.color_issue_faces(ref swApp, item.GetFaces(), PartIssueHelper.part_issues.cross_break);
                    itemFound = true;
                }
            }
            if (itemFound)
            {
                (swApp.IActiveDoc2 as IModelDoc2).GraphicsRedraw2();
                rotate_to_view_part_and_snap_pics(ref swApp, "crossbreak", ref i);
                i++;
            }
            // Runs whether or not a cross break was found, so the part always ends up translucent
            // gray.
            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }

        protected override void PrintInfo()
        {
            swDocInfo.LogInformationHandler("IxremexPartInfo : Start ");
            swDocInfo.LogInformationHandler("PartName                 : " + Name);
            swDocInfo.LogInformationHandler("Thickness                : " + Thickness.ToString());
            swDocInfo.LogInformationHandler("FlatSize                 : " + FlatSize.X.ToString() + " x " + FlatSize.Y.ToString());
            swDocInfo.LogInformationHandler("FormedSize               : " + FormedSize.ToString());
            swDocInfo.LogInformationHandler("Perimeter                : " + Perimeter.ToString());
            swDocInfo.LogInformationHandler("OpenLoops                : " + OpenLoops.ToString());
            swDocInfo.LogInformationHandler("Bends                    : " + mBends.Count.ToString());
            foreach (var bend in mBends)
            {
                swDocInfo.LogInformationHandler("Bend " + bend.Name + "  angle: " + bend.AngleDegrees.ToString() + "  radius: " + bend.Radius.ToString() + "  length: " + bend.ExtrudeLength.ToString());
            }
            // With no hole list, 0 holes are logged.
            swDocInfo.LogInformationHandler("Holes                    : " + (SwHoles?.Count() ?? 0).ToString());
            swDocInfo.LogInformationHandler("WeldedCorners            : " + WeldedCorners.ToString() + "  length: " + WeldedCornersLength.ToString());
            swDocInfo.LogInformationHandler("PartsPerSheet            : " + PartsPerSheet.ToString());
            swDocInfo.LogInformationHandler("HasDfmIssues             : " + HasDfmIssues.ToString());
            // A null error list logs no errors.
            foreach (var error in ParseErrors ?? Enumerable.Empty<Interop.DocumentValidation.ValidationError>())
            {
                swDocInfo.LogInformationHandler("ParseError               : " + error);
            }
        }
    }
}
