/*
 * Wraps one SolidWorks Hole Wizard feature as a hole record. The constructor copies the wizard
 * type and fastener size, counts the feature's sketch points as the number of holes, and reads
 * diameter, depth and countersink angle from whichever data fields fit the wizard type. HoleType
 * is worked out on every read from the wizard type and the part's process type, with one set of
 * type lists for sheet metal and another for machining; any other process type makes it throw. The
 * static GetDescription groups holes of the same class and fastener size and builds a text summary
 * of the tap and countersink groups. TryGetDescription guards it against empty or mixed
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Interop;
using Shared.WcfTypes.Pricing;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Utils;

namespace SwUtils
{
    public class swHoleSet : Interop.IHole, IHoleWCF
    {
        /// <summary>
        /// Sheet-metal lists that share no type with each other; HoleType checks them in order:
        /// simple, then tap, then countersink.
        /// </summary>
        private static readonly swWzdHoleTypes_e[] IXREMEX_SIMPLE_HOLES =
        {
            swWzdHoleTypes_e.swWizardHoleCounterBore, swWzdHoleTypes_e.swWizardHoleStraightCounterBore,
            swWzdHoleTypes_e.swWizardHoleCounterDrill, swWzdHoleTypes_e.swWizardHoleCBoreLegacy,
            swWzdHoleTypes_e.swWizardHoleCSLegacy, swWzdHoleTypes_e.swWizardHoleTapered,
            swWzdHoleTypes_e.swWizardHoleHole, swWzdHoleTypes_e.swWizardHoleLegacy,
            swWzdHoleTypes_e.swWizardHoleSimple, swWzdHoleTypes_e.swWizardHoleTaperedLegacy,
            swWzdHoleTypes_e.swWizardHoleJis,
            swWzdHoleTypes_e.swWizardHoleCounterBore
        };

        private static readonly swWzdHoleTypes_e[] IXREMEX_TAP_HOLES =
        {
            swWzdHoleTypes_e.swWizardHoleTaperTap, swWzdHoleTypes_e.swWizardHoleTap,
            swWzdHoleTypes_e.swWizardHoleCounterBoreTap, swWzdHoleTypes_e.swWizardHoleStraightCounterBoreTap,
            swWzdHoleTypes_e.swWizardHoleCounterDrillTap, swWzdHoleTypes_e.swWizardHoleCBoreTapLegacy,
            swWzdHoleTypes_e.swWizardHoleCSTapLegacy, swWzdHoleTypes_e.swWizardHoleLegacyTap,
            swWzdHoleTypes_e.swWizardHoleTaperedLegacyTap, swWzdHoleTypes_e.swWizardHoleJisTap,
            swWzdHoleTypes_e.swWizardHoleTimeInserts
        };

        private static readonly swWzdHoleTypes_e[] IXREMEX_CSINK_HOLES =
        {
            swWzdHoleTypes_e.swWizardHoleCounterSink, swWzdHoleTypes_e.swWizardHoleCounterSinkTap,
            swWzdHoleTypes_e.swWizardHoleCSinkLegacy, swWzdHoleTypes_e.swWizardHoleCSinkTapLegacy
        };

        /// <summary>
        /// RM_SIMPLE_HOLES also holds every type in RM_TAP_HOLES, and HoleType checks it first, so
        /// a machining part never classifies as TAP; for example, swWizardHoleTap on a machining
        /// part comes back SIMPLE.
        /// </summary>
        private static readonly swWzdHoleTypes_e[] RM_SIMPLE_HOLES =
        {
            swWzdHoleTypes_e.swWizardHoleCounterBore, swWzdHoleTypes_e.swWizardHoleStraightCounterBore,
            swWzdHoleTypes_e.swWizardHoleCounterDrill, swWzdHoleTypes_e.swWizardHoleCBoreLegacy,
            swWzdHoleTypes_e.swWizardHoleCSLegacy, swWzdHoleTypes_e.swWizardHoleTapered,
            swWzdHoleTypes_e.swWizardHoleHole, swWzdHoleTypes_e.swWizardHoleLegacy,
            swWzdHoleTypes_e.swWizardHoleSimple, swWzdHoleTypes_e.swWizardHoleTaperedLegacy,
            swWzdHoleTypes_e.swWizardHoleJis,swWzdHoleTypes_e.swWizardHoleCounterBore,
            swWzdHoleTypes_e.swWizardHoleTaperTap, swWzdHoleTypes_e.swWizardHoleTap,
            swWzdHoleTypes_e.swWizardHoleCounterBoreTap, swWzdHoleTypes_e.swWizardHoleStraightCounterBoreTap,
            swWzdHoleTypes_e.swWizardHoleCounterDrillTap, swWzdHoleTypes_e.swWizardHoleCBoreTapLegacy,
            swWzdHoleTypes_e.swWizardHoleCSTapLegacy, swWzdHoleTypes_e.swWizardHoleLegacyTap,
            swWzdHoleTypes_e.swWizardHoleTaperedLegacyTap, swWzdHoleTypes_e.swWizardHoleJisTap,
            swWzdHoleTypes_e.swWizardHoleTimeInserts
        };

        private static readonly swWzdHoleTypes_e[] RM_TAP_HOLES =
        {
            swWzdHoleTypes_e.swWizardHoleTaperTap, swWzdHoleTypes_e.swWizardHoleTap,
            swWzdHoleTypes_e.swWizardHoleCounterBoreTap, swWzdHoleTypes_e.swWizardHoleStraightCounterBoreTap,
            swWzdHoleTypes_e.swWizardHoleCounterDrillTap, swWzdHoleTypes_e.swWizardHoleCBoreTapLegacy,
            swWzdHoleTypes_e.swWizardHoleCSTapLegacy, swWzdHoleTypes_e.swWizardHoleLegacyTap,
            swWzdHoleTypes_e.swWizardHoleTaperedLegacyTap, swWzdHoleTypes_e.swWizardHoleJisTap,
            swWzdHoleTypes_e.swWizardHoleTimeInserts
        };

        private static readonly swWzdHoleTypes_e[] RM_CSINK_HOLES =
        {
            swWzdHoleTypes_e.swWizardHoleCounterSink, swWzdHoleTypes_e.swWizardHoleCounterSinkTap,
            swWzdHoleTypes_e.swWizardHoleCSinkLegacy, swWzdHoleTypes_e.swWizardHoleCSinkTapLegacy,
        };
        /// <summary>
        /// The raw wizard type, fixed at construction; with PartProcessType it is the only input to
        /// HoleType.
        /// </summary>
        swWzdHoleTypes_e mSwType;
        /// <summary>
        /// The fastener size from the wizard data; CompareTypes compares it by string equality to
        /// decide grouping.
        /// </summary>
        readonly string mToolboxSize;

        public string FeatureName { get; private set; }
        public IFeature hole_feature { get; set; }
        /// <summary>
        /// The number of hole locations, taken from the feature's sketch points. GetDescription
        /// sums it per group, and it stays publicly settable after construction.
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Depth and Diameter are written only by extractHoleParameters and stay 0 when the wizard
        /// type has no case there.
        /// </summary>
        public double Depth { get; private set; }
        public double Diameter { get; private set; }
        public double CSinkAngleDegrees { get; private set; }
        public bool IsSimpleHole => HoleType == HoleTypeWCF.SIMPLE;
        public bool IsTapHole =>  HoleType == HoleTypeWCF.TAP;
        public bool IsCSinkHole => HoleType == HoleTypeWCF.CSINK;
        public bool IsUnknownHole => HoleType == HoleTypeWCF.NONE;

        /// <summary>
        /// Recomputed on every read rather than cached, so each Is property re-runs the list
        /// lookups. The result depends on PartProcessType, which is why the constructor must set it
        /// before anything reads this.
        /// </summary>
        public HoleTypeWCF HoleType
        {
            get
            {
                if (PartProcessType == ProcessType.SheetMetal)
                {
                    if (IXREMEX_SIMPLE_HOLES.Contains(mSwType))
                    {
                        return HoleTypeWCF.SIMPLE;
                    }
                    if (IXREMEX_TAP_HOLES.Contains(mSwType))
                    {
                        return HoleTypeWCF.TAP;
                    }
                    if (IXREMEX_CSINK_HOLES.Contains(mSwType))
                    {
                        return HoleTypeWCF.CSINK;
                    }

                    return HoleTypeWCF.NONE;
                }
                if (PartProcessType == ProcessType.Machining)
                {
                    if (RM_SIMPLE_HOLES.Contains(mSwType))
                    {
                        return HoleTypeWCF.SIMPLE;
                    }
                    if (RM_TAP_HOLES.Contains(mSwType))
                    {
                        return HoleTypeWCF.TAP;
                    }
                    if (RM_CSINK_HOLES.Contains(mSwType))
                    {
                        return HoleTypeWCF.CSINK;
                    }
                    return HoleTypeWCF.NONE;
                }

                // Any process type other than SheetMetal or Machining ends here, including during
                // construction through validateCollectedParameters.
                throw new Exception("Unknown process type in swHoleSet");
            }
        }

        public ProcessType PartProcessType { get; private set; }

        public bool IsThrough { get; set; }


        public bool IsTap => HoleType == HoleTypeWCF.TAP;

        /// <summary>
        /// Order matters here. mSwType and PartProcessType must be set before extractHoleParameters
        /// and validateCollectedParameters, because both read them, and an unsupported process type
        /// makes the validation step throw out of the constructor.
        /// </summary>
        public swHoleSet(WizardHoleFeatureData2 data, IFeature feat, ProcessType processType)
        {
            PartProcessType = processType;
            FeatureName = feat.Name;
            mSwType = (swWzdHoleTypes_e)data.Type;
            mToolboxSize = data.FastenerSize;
            Count = GetPointsCountFromFeatureSketch(feat);
            hole_feature = feat;
            extractHoleParameters(data);
            validateCollectedParameters();
        }

        /// <summary>
        /// Two holes match when their classified type and fastener size are equal; diameter, depth
        /// and count are not compared.
        /// </summary>
        public bool CompareTypes(swHoleSet hole)
        {
            return hole.HoleType == HoleType && hole.mToolboxSize == mToolboxSize;
        }

        public void PrintInfo()
        {
            Log.Trace("  Hole :");
            Log.Trace("         Count    : " + Count.ToString());
            Log.Trace("         swType   : " + mSwType.ToString());
            Log.Trace("         IxremexType  : " + HoleType.ToString());
            Log.Trace("         Diameter : " + Diameter.ToString());
            Log.Trace("         Depth    : " + Depth.ToString());
            Log.Trace("         Angle    : " + CSinkAngleDegrees.ToString());
            Log.Trace("\n");
        }

        /// <summary>
        /// Chooses, by wizard type, which data fields hold the hole's drill diameter and depth and
        /// which countersink angle applies; angles arrive in radians and are converted to degrees.
        /// Types with no case, such as swWizardHoleTap, leave all three values at 0.
        /// </summary>
        void extractHoleParameters(WizardHoleFeatureData2 data)
        {
            switch (mSwType)
            {
                case swWzdHoleTypes_e.swWizardHoleCounterBore:
                case swWzdHoleTypes_e.swWizardHoleSimple:
                    Diameter = data.Diameter;
                    Depth = data.Depth;
                    break;

                case swWzdHoleTypes_e.swWizardHoleCounterSink:
                case swWzdHoleTypes_e.swWizardHoleCounterSinkTap:
                    Diameter = data.Diameter;
                    Depth = data.Depth;
                    CSinkAngleDegrees = data.CounterSinkAngle * MathUtils.RadianToDegrees;
                    break;

                // These variants keep the hole size in HoleDiameter and HoleDepth rather than in
                // Diameter and Depth.
                case swWzdHoleTypes_e.swWizardHoleSpecialCounterBore:
                case swWzdHoleTypes_e.swWizardHole_PAP_CBORE:
                    Diameter = data.HoleDiameter;
                    Depth = data.HoleDepth;
                    break;

                case swWzdHoleTypes_e.swWizardHoleSpecialCounterSink:
                case swWzdHoleTypes_e.swWizardHole_PAP_CSINK:
                case swWzdHoleTypes_e.swWizardHoleSpecialCounterDrill:
                    Diameter = data.HoleDiameter;
                    Depth = data.HoleDepth;
                    CSinkAngleDegrees = data.CounterSinkAngle * MathUtils.RadianToDegrees;
                    break;

                // From here on the size comes from the ThruHole or ThruTapDrill fields, and the
                // angle from the near, far or plain countersink angle, depending on the type.
                case swWzdHoleTypes_e.swWizardHole_PAS_CBORE:
                    Diameter = data.ThruHoleDiameter;
                    Depth = data.ThruHoleDepth;
                    break;

                case swWzdHoleTypes_e.swWizardHole_PAS_CSINK:
                case swWzdHoleTypes_e.swWizardHole_MS_CBORE:
                    Diameter = data.ThruHoleDiameter;
                    Depth = data.ThruHoleDepth;
                    CSinkAngleDegrees = data.FarCounterSinkAngle * MathUtils.RadianToDegrees;
                    break;

                case swWzdHoleTypes_e.swWizardHole_PAS_CDRILL:
                    Diameter = data.ThruHoleDiameter;
                    Depth = data.ThruHoleDepth;
                    CSinkAngleDegrees = data.NearCounterSinkAngle * MathUtils.RadianToDegrees;
                    break;

                case swWzdHoleTypes_e.swWizardHole_MS_CSINK:
                case swWzdHoleTypes_e.swWizardHole_MS_CDRILL:
                case swWzdHoleTypes_e.swWizardHoleCustom_PAS_CSINK:
                case swWzdHoleTypes_e.swWizardHoleCustom_MS_CSINK:
                    Diameter = data.ThruHoleDiameter;
                    Depth = data.ThruHoleDepth;
                    CSinkAngleDegrees = data.CounterSinkAngle * MathUtils.RadianToDegrees;
                    break;

                // Tapped variants without a countersink use the tap drill size, and no angle is
                // read.
                case swWzdHoleTypes_e.swWizardHole_PAP_PTAP:
                case swWzdHoleTypes_e.swWizardHole_MS_PTAP:
                case swWzdHoleTypes_e.swWizardHole_MS_PTAPL1:
                case swWzdHoleTypes_e.swWizardHole_MS_PTAPL2:
                    Diameter = data.TapDrillDiameter;
                    Depth = data.TapDrillDepth;
                    break;

                case swWzdHoleTypes_e.swWizardHole_PAP_CTAP:
                    Diameter = data.ThruTapDrillDiameter;
                    Depth = data.ThruTapDrillDepth;
                    CSinkAngleDegrees = data.FarCounterSinkAngle * MathUtils.RadianToDegrees;
                    break;

                case swWzdHoleTypes_e.swWizardHole_PAS_CDRILLTAP:
                    Diameter = data.ThruTapDrillDiameter;
                    Depth = data.ThruTapDrillDepth;
                    CSinkAngleDegrees = data.NearCounterSinkAngle * MathUtils.RadianToDegrees;
                    break;

                case swWzdHoleTypes_e.swWizardHole_PAS_CTAP:
                    Diameter = data.ThruTapDrillDiameter;
                    Depth = data.ThruTapDrillDepth;
                    CSinkAngleDegrees = data.FarCounterSinkAngle * MathUtils.RadianToDegrees;
                    break;

                case swWzdHoleTypes_e.swWizardHole_MS_CTAP:
                case swWzdHoleTypes_e.swWizardHole_PAP_CDRILLL1TAP:
                case swWzdHoleTypes_e.swWizardHole_PAP_CDRILLL2TAP:
                case swWzdHoleTypes_e.swWizardHole_PAS_CDRILLL1TAP:
                case swWzdHoleTypes_e.swWizardHole_PAS_CDRILLL2TAP:
                case swWzdHoleTypes_e.swWizardHole_MS_CDRILLL1TAP:
                case swWzdHoleTypes_e.swWizardHole_MS_CDRILLL2TAP:
                    Diameter = data.ThruTapDrillDiameter;
                    Depth = data.ThruTapDrillDepth;
                    break;

                case swWzdHoleTypes_e.swWizardHole_MS_CTAPL1:
                case swWzdHoleTypes_e.swWizardHole_MS_CTAPL2:
                    Diameter = data.ThruTapDrillDiameter;
                    Depth = data.ThruTapDrillDepth;
                    CSinkAngleDegrees = data.FarCounterSinkAngle * MathUtils.RadianToDegrees;
                    break;

                case swWzdHoleTypes_e.swWizardHoleTimeInserts:
                    Diameter = data.HoleDiameter;
                    Depth = data.HoleDepth;
                    CSinkAngleDegrees = data.NearCounterSinkAngle * MathUtils.RadianToDegrees;
                    break;
            }
        }

        /// <summary>
        /// Only logs: it never throws or corrects a value, so a hole with a 0 diameter or depth is
        /// still built. Unknown holes are skipped entirely, and the angle is checked only when the
        /// hole classifies as a countersink.
        /// </summary>
        void validateCollectedParameters()
        {
            if (!IsUnknownHole)
            {
                if (Diameter == 0)
                {
                    Log.Trace("Failed to extract diameter for type : " + mSwType.ToString());
                }
                if (Depth == 0)
                {
                    Log.Trace("Failed to extract depth for type : " + mSwType.ToString());
                }
                if (IsCSinkHole && CSinkAngleDegrees == 0)
                {
                    Log.Trace("Failed to extract angle for type : " + mSwType.ToString());
                }
            }
        }

        /// <summary>
        /// Walks the feature's sub-features and returns the point count of the first sketch that
        /// has no slots; if no sub-feature qualifies, the count is 0.
        /// </summary>
        int GetPointsCountFromFeatureSketch(IFeature feat)
        {
            for (var sub = (IFeature)feat.GetFirstSubFeature(); sub != null; sub = (IFeature)sub.GetNextSubFeature())
            {
                var sk = (Sketch)sub.GetSpecificFeature2();
                if (sk != null && sk.GetSketchSlotCount() == 0)
                {
                    return sk.GetSketchPointsCount2();
                }
            }
            return 0;
        }

        /// <summary>
        /// Groups holes, in input order, by CompareTypes against the first member of each group,
        /// then writes tap groups followed by countersink groups; simple and unknown groups produce
        /// no text.
        /// </summary>
        public static string GetDescription(IEnumerable<swHoleSet> holes)
        {
            // Attempt to group holes by type/size
            try
            {
                var sets = new List<List<swHoleSet>>();
                // Each hole is checked against every existing group, so the work grows with the
                // number of holes times the number of groups.
                foreach (var hole in holes)
                {
                    // s.First() cannot fail, because every group is created holding one hole.
                    var set = sets.FirstOrDefault(s => s.First().CompareTypes(hole));
                    if (set != null)
                    {
                        set.Add(hole);
                    }
                    else
                    {
                        sets.Add(new List<swHoleSet>() { hole });
                    }
                }

                string descr = "";

                var tapset = sets.Where(set => set.First().IsTapHole).ToList();
                var csinkset = sets.Where(set => set.First().IsCSinkHole).ToList();
                if (tapset.Any())
                {
                    // The 's suffix depends on the number of groups, not on the number of holes.
                    descr += "Tap Hole"; if (tapset.Count() > 1) { descr += "'s"; }
                    foreach (var set in tapset)
                    {
                        // Sums Count over every hole in the group; two features of 4 holes each
                        // give 8.
                        int count = set.Select(holeSet => holeSet.Count).Sum();
                        // Example: two tap groups with summed counts 3 and 2 give Tap Hole's, then
                        // for each group a space, that group's description, its count and a
                        // semicolon, ending 3; and then 2;.
                        descr +=  " " + set.First().GetDescription(true) + count + ";";
                    }
                }
                if (csinkset.Any())
                {
                    // The countersink text is appended straight after the last tap semicolon, with
                    // no separator.
                    descr += "C*Sink Hole"; if (csinkset.Count() > 1) { descr += "'s"; }
                    foreach (var set in csinkset)
                    {
                        int count = set.Select(holeSet => holeSet.Count).Sum();
                        descr +=  " " + set.First().GetDescription(true) + count + ";";
                    }
                }
                return descr;
            }
            catch (Exception ex)
            {
                Log.Trace(ex);
            }
            return "";
        }

        /// <summary>
        /// Null or empty input gives an empty string. If any element is not a swHoleSet, the type
        /// of the first element is logged and the empty string returned, even when that first
        /// element is itself a swHoleSet.
        /// </summary>
        public static string TryGetDescription(IEnumerable<Interop.IHole> holes)
        {
            if (holes != null && holes.Any())
            {
                if (holes.All(hole => hole is swHoleSet))
                {
                    return GetDescription(holes.Cast<swHoleSet>());
                }
                Log.Trace("Failed to get description for " + holes.First().GetType());
            }
            return "";
        }
    }
}
