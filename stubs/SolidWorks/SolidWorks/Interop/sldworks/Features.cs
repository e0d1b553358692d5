// Stand-in for SolidWorks.Interop.sldworks (the SolidWorks API): features and their definition data.
namespace SolidWorks.Interop.sldworks
{
    public interface IFeature
    {
        string Name { get; set; }
        string GetTypeName();
        string GetTypeName2();
        object GetDefinition();
        object IGetDefinition();
        bool ModifyDefinition(object Definition, object TopDoc, object Component);
        Feature IGetNextFeature();
        IFeature IGetFirstSubFeature();
        Feature IGetNextSubFeature();
        object GetFirstSubFeature();
        object GetNextSubFeature();
        object GetParents();
        object GetSpecificFeature2();
        object GetFaces();
        Body IGetBody();
        Body2 IGetBody2();
        bool Select2(bool Append, int Mark);
        bool MakeSubFeature(Feature SubFeature);
        bool IIsSuppressed2(int Config_opt, int Config_count, ref string Config_names);
        bool IsRolledBack();
        int GetErrorCode2(out bool IsWarning);
    }
    public interface Feature : IFeature { }

    /// <summary>
    /// IBody has no members in this stub, while the interop's IBody declares many.
    /// </summary>
    public interface IBody { }
    public interface Body : IBody { }

    /// <summary>
    /// Unlike the interop, this stub declares no coclass interface over IMacroFeatureData,
    /// IMirrorPatternFeatureData, IHemFeatureData or IJogFeatureData, so code built here can only
    /// use these I-names.
    /// </summary>
    public interface IMacroFeatureData
    {
        string GetBaseName();
        void SetParameters(object ParamNames, object ParamTypes, object ParamValues);
        bool GetStringByName(string Name, out string Value);
    }

    public interface IMirrorPatternFeatureData
    {
        object PatternFeatureArray { get; set; }
    }

    public interface IWizardHoleFeatureData2
    {
        int Type { get; set; }
        string FastenerSize { get; }
        double Diameter { get; set; }
        double Depth { get; set; }
        double CounterSinkAngle { get; set; }
        double HoleDiameter { get; set; }
        double HoleDepth { get; set; }
        double ThruHoleDiameter { get; set; }
        double ThruHoleDepth { get; set; }
        double FarCounterSinkAngle { get; set; }
        double NearCounterSinkAngle { get; set; }
        double TapDrillDiameter { get; set; }
        double TapDrillDepth { get; set; }
        double ThruTapDrillDiameter { get; set; }
        double ThruTapDrillDepth { get; set; }
    }
    public interface WizardHoleFeatureData2 : IWizardHoleFeatureData2 { }

    public interface ISheetMetalFeatureData
    {
        double Thickness { get; set; }
    }
    public interface SheetMetalFeatureData : ISheetMetalFeatureData { }

    public interface IOneBendFeatureData
    {
        double BendAngle { get; set; }
        double BendRadius { get; set; }
        object FlatPatternSketchSegments { get; }
        SketchSegment FlatPatternSketchSegment { get; }
        object FlatPatternSketchSegments2 { get; }
        bool AccessSelections(object TopDoc, object Component);
        void ReleaseSelectionAccess();
    }
    public interface OneBendFeatureData : IOneBendFeatureData { }

    public interface IFlatPatternFeatureData
    {
        object FixedFace { get; set; }
        bool AccessSelections(object TopDoc, object Component);
        void ReleaseSelectionAccess();
    }
    public interface FlatPatternFeatureData : IFlatPatternFeatureData { }

    public interface IHemFeatureData
    {
        int Type { get; set; }
    }

    public interface IJogFeatureData
    {
        double OffsetDistance { get; set; }
    }
}
