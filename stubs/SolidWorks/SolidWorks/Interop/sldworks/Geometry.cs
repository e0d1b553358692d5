// Stand-in for SolidWorks.Interop.sldworks (the SolidWorks API): bodies, their topology and geometry, the modeler.
namespace SolidWorks.Interop.sldworks
{
    public interface IEntity
    {
        bool Select4(bool Append, SelectData Data);
        bool DeSelect();
        Entity GetSafeEntity();
        Component2 IGetComponent2();
    }
    public interface Entity : IEntity { }

    /// <summary>
    /// Only some of the interop's IBody2 members are declared here, so code that calls any other
    /// member builds only against the real library.
    /// </summary>
    public interface IBody2
    {
        int GetType();
        object GetFaces();
        object GetEdges();
        object GetFirstFace();
        bool GetExtremePoint(double X, double Y, double Z, out double Outx, out double Outy, out double Outz);
        object GetBodyBox();
        object GetMassProperties(double Density);
        Body2 ICopy();
        EnumBodies2 IOperations2(int OperationType, Body2 ToolBody, out int ErrorCode);
        bool ApplyTransform(MathTransform Xform);
        bool GetCoincidenceTransform(object BodyIn, out MathTransform Xform);
        object GetTessellation(object FaceList);
        bool Display3(object Part, int Color, int Option);
        void Hide(object Part);
        object MaterialPropertyValues2 { get; set; }
        string GetSelectionId();
    }
    public interface Body2 : IBody2 { }

    public interface IFace2
    {
        object Normal { get; }
        object MaterialPropertyValues { get; set; }
        double GetArea();
        object GetBox();
        object GetEdges();
        object GetLoops();
        EnumLoops2 EnumLoops();
        Loop2 IGetFirstLoop();
        Body2 RemoveInnerLoops(int NumOfLoops, object InnerLoopsIn);
        Surface IGetSurface();
        bool FaceInSurfaceSense();
        object GetUVBounds();
        object GetClosestPointOn(double X, double Y, double Z);
        Body2 IGetBody();
        Feature IGetFeature();
        object GetFeature();
        object GetNextFace();
    }
    public interface Face2 : IFace2 { }

    public interface ILoop2
    {
        bool IsOuter();
        Loop2 IGetNext();
        int GetCoEdgeCount();
        CoEdge IGetFirstCoEdge();
        object GetEdges();
        Face2 IGetFace();
    }
    public interface Loop2 : ILoop2 { }

    public interface ICoEdge
    {
        object GetCurveParams();
        object Evaluate2(double Parameter, int NumDerivs);
        Loop2 IGetLoop2();
        object GetPartner();
        CoEdge IGetPartner();
        CoEdge IGetNext();
    }
    public interface CoEdge : ICoEdge { }

    public interface IEdge
    {
        object GetCurve();
        Curve IGetCurve();
        CurveParamData GetCurveParams3();
        Vertex IGetStartVertex();
        Vertex IGetEndVertex();
        EnumCoEdges EnumCoEdges();
        object Evaluate2(double Parameter, int NumDerivs);
        object GetTwoAdjacentFaces2();
    }
    public interface Edge : IEdge { }

    public interface IVertex
    {
        object GetPoint();
    }
    public interface Vertex : IVertex { }

    public interface ICurve
    {
        bool IsCircle();
        object CircleParams { get; }
        bool GetEndParams(out double Start, out double End, out bool IsClosed, out bool IsPeriodic);
        double GetLength3(double StartParam, double EndParam);
        object GetTessPts(double ChordTolerance, double LengthTolerance, object StartPoint, object EndPoint);
    }
    public interface Curve : ICurve { }

    public interface ICurveParamData
    {
        object StartPoint { get; }
        object EndPoint { get; }
        int CurveType { get; }
    }
    public interface CurveParamData : ICurveParamData { }

    public interface ISurface
    {
        int Identity();
        bool IsPlane();
        bool IsCylinder();
        bool IsCone();
        object CylinderParams { get; }
        object ConeParams { get; }
        object GetRevsurfParams();
        object Evaluate(double UParam, double VParam, int NumUDeriv, int NumVDeriv);
        object EvaluateAtPoint(double PositionX, double PositionY, double PositionZ);
        object GetClosestPointOn(double PositionX, double PositionY, double PositionZ);
    }
    public interface Surface : ISurface { }

    public interface IEnumBodies2
    {
        void Next(int Celt, out Body2 Rgelt, ref int PceltFetched);
        void Reset();
    }
    public interface EnumBodies2 : IEnumBodies2 { }

    public interface IEnumLoops2
    {
        void Next(int Celt, ref Loop2 Rgelt, ref int PceltFetched);
        void Reset();
    }
    public interface EnumLoops2 : IEnumLoops2 { }

    public interface IEnumCoEdges
    {
        void Next(int Celt, ref CoEdge Rgelt, ref int PceltFetched);
        void Reset();
    }
    public interface EnumCoEdges : IEnumCoEdges { }

    /// <summary>
    /// The stub modeler declares only these three body and surface creators out of the interop's
    /// many.
    /// </summary>
    public interface IModeler
    {
        object CreateBodyFromCyl(object CylData);
        Body2 CreateBodyFromBox3(object BoxData);
        object CreatePlanarSurface2(object RootPoint, object Normal, object Ref);
    }
    public interface Modeler : IModeler { }

    public interface ITessellation
    {
        bool NeedFaceFacetMap { get; set; }
        bool NeedVertexParams { get; set; }
        bool NeedVertexNormal { get; set; }
        bool ImprovedQuality { get; set; }
        int MatchType { get; set; }
        bool Tessellate();
        object GetFaceFacets(object FaceDisp);
        object GetFacetFins(int FacetId);
        object GetFinVertices(int FinId);
        object GetVertexPoint(int VertexId);
    }
    public interface Tessellation : ITessellation { }

    public interface IMathUtility
    {
        object CreatePoint(object ArrayDataIn);
        object CreateVector(object ArrayDataIn);
        object CreateTransformRotateAxis(object AxisPosition, object AxisVector, double Angle);
    }
    public interface MathUtility : IMathUtility { }

    public interface IMathPoint
    {
        object ArrayData { get; set; }
        object MultiplyTransform(object Transform);
        MathPoint IMultiplyTransform(MathTransform Transform);
    }
    public interface MathPoint : IMathPoint { }

    public interface IMathVector
    {
        object ArrayData { get; set; }
        object MultiplyTransform(object Transform);
    }
    public interface MathVector : IMathVector { }

    public interface IMathTransform
    {
        object ArrayData { get; set; }
        MathTransform IInverse();
    }
    public interface MathTransform : IMathTransform { }

    /// <summary>
    /// IPoint and Point have no members in this stub, while the interop's IPoint exposes coordinate
    /// properties.
    /// </summary>
    public interface IPoint { }
    public interface Point : IPoint { }
}
