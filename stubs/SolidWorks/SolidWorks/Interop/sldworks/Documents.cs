// Stand-in for SolidWorks.Interop.sldworks (the SolidWorks API): documents, components and their managers.
namespace SolidWorks.Interop.sldworks
{
    /// <summary>
    /// This stub declares only a small share of the interop's IModelDoc2 members, so calls to any
    /// other member build only against the real library.
    /// </summary>
    public interface IModelDoc2
    {
        bool Visible { get; set; }
        string GetPathName();
        string GetTitle();
        int GetType();
        SketchManager SketchManager { get; }
        FeatureManager FeatureManager { get; }
        ModelDocExtension Extension { get; }
        SelectionMgr ISelectionManager { get; }
        object SelectionManager { get; }
        object ActiveView { get; }
        ModelView IActiveView { get; }
        object MaterialPropertyValues { get; set; }
        void InsertSketch2(bool UpdateEditRebuild);
        void EditSketch();
        void ClearSelection();
        void ClearSelection2(bool All);
        void GraphicsRedraw2();
        bool EditSuppress2();
        bool EditUnsuppress2();
        bool EditRebuild3();
        object FeatureByPositionReverse(int Num);
        Feature IFirstFeature();
        Configuration IGetActiveConfiguration();
        bool ShowConfiguration2(string ConfigurationName);
        void ShowNamedView2(string VName, int ViewId);
        void ViewZoomtofit2();
        void ViewZoomToSelection();
        void ViewRotXPlusNinety();
        void ViewRotYPlusNinety();
        bool SaveBMP(string FileNameIn, int WidthIn, int HeightIn);
        double ClosestDistance(object Object1, object Object2, out object Point1, out object Point2);
        int RayIntersections(object BodiesIn, object BasePointsIn, object VectorsIn, int Options, double HitRadius, double Offset);
        object GetRayIntersectionsPoints();
        bool SaveAs4(string NewName, int SaveAsVersion, int Options, ref int Errors, ref int Warnings);
        bool Save3(int Options, ref int Errors, ref int Warnings);
        bool GetSaveFlag();
    }
    public interface ModelDoc2 : IModelDoc2 { }

    public interface IModelDoc
    {
        string GetPathName();
    }
    public interface ModelDoc : IModelDoc { }

    /// <summary>
    /// Only the I-interface is declared here, while the interop also has the PartDoc coclass
    /// interface, so code that names PartDoc builds only against the real library.
    /// </summary>
    public interface IPartDoc
    {
        object GetBodies2(int BodyType, bool BVisibleOnly);
        bool InsertBends2(double Radius, string UseBendTable, double KFactor, double BendAllowance, bool UseAutoRelief, double OffsetRatio, bool SetFlattenBends);
        Feature CreateFeatureFromBody3(object Body, bool MakeRefSurface, int Options);
    }

    /// <summary>
    /// As with IPartDoc, this stub has no AssemblyDoc coclass interface, unlike the interop.
    /// </summary>
    public interface IAssemblyDoc
    {
        object GetComponents(bool ToplevelOnly);
        Component2 GetComponentByName(string CompName);
        int EditPart2(bool Silent, bool AllowReadOnly, ref int Information);
        void EditAssembly();
        object GetBox(int Options);
    }

    public interface IComponent2
    {
        string Name2 { get; set; }
        string ReferencedConfiguration { get; set; }
        MathTransform Transform2 { get; set; }
        string GetPathName();
        bool IsSuppressed();
        bool IsHidden(bool ConsiderSuppressed);
        ModelDoc2 IGetModelDoc();
        object GetModelDoc2();
        Component2 GetParent();
        bool Select4(bool Append, SelectData Data, bool ShowPopup);
    }
    public interface Component2 : IComponent2 { }

    public interface IModelDocExtension
    {
        object GetPersistReference3(object Dispatch);
        object GetObjectByPersistReference3(object PersistId, out int ErrorCode);
        bool SelectByID2(string Name, string Type, double X, double Y, double Z, bool Append, int Mark, Callout Callout, int SelectOption);
        bool SaveAs(string Name, int Version, int Options, object ExportData, ref int Errors, ref int Warnings);
        PackAndGo GetPackAndGo();
        bool SavePackAndGo(PackAndGo PackAndGo);
        bool IsFutureVersion();
        object GetCorresponding(object Entity);
    }
    public interface ModelDocExtension : IModelDocExtension { }

    /// <summary>
    /// ICallout has no members in this stub, while the interop's ICallout declares some.
    /// </summary>
    public interface ICallout { }
    public interface Callout : ICallout { }

    public interface IFeatureManager
    {
        Feature InsertMacroFeature3(string BaseName, string ProgId, object MacroMethods, object ParamNames, object ParamTypes, object ParamValues,
            object DimTypes, object DimValues, object EditBodies, object IconFiles, int Options);
        bool EditRollback(int Position, string FeatureName);
        Feature InsertSewRefSurface(bool SeedOnly, bool MergeEntities, bool CreateSolid, double GapTolerance, double KnitTolerance);
        Feature FeatureBossThicken(double Thickness, int Direction, int FaceIndex, bool FillVolume, bool Merge, bool UseFeatScope, bool UseAutoSelect);
    }
    public interface FeatureManager : IFeatureManager { }

    public interface ISketchManager
    {
        Sketch ActiveSketch { get; }
        bool AddToDB { get; set; }
        void Insert3DSketch(bool UpdateEditRebuild);
        SketchPoint CreatePoint(double X, double Y, double Z);
    }
    public interface SketchManager : ISketchManager { }

    public interface ISelectionMgr
    {
        int GetSelectedObjectCount2(int Mark);
        object GetSelectedObject6(int Index, int Mark);
        SelectData CreateSelectData();
    }
    public interface SelectionMgr : ISelectionMgr { }

    public interface ISelectData
    {
        int Mark { get; set; }
    }
    public interface SelectData : ISelectData { }

    public interface IPackAndGo
    {
        int GetDocumentNamesCount();
        bool GetDocumentNames(out object Names);
        bool AddExternalDocuments(object ExternalDocuments);
        bool SetSaveToName(bool Flatten, string FolderName);
    }
    public interface PackAndGo : IPackAndGo { }
}
