// Stand-in for SolidWorks.Interop.sldworks (the SolidWorks API): sketches, their points, lines and relations.
namespace SolidWorks.Interop.sldworks
{
    public interface ISketch
    {
        MathTransform ModelToSketchTransform { get; set; }
        bool Is3D();
        object GetSketchPoints2();
        int GetSketchPointsCount2();
        int GetSketchSlotCount();
        object GetLines2(short ConvertToModel);
        object GetReferenceEntity(ref int EntityType);
    }
    public interface Sketch : ISketch { }

    public interface ISketchPoint
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        Sketch GetSketch();
        object GetRelations();
        object GetID();
    }
    public interface SketchPoint : ISketchPoint { }

    public interface ISketchSegment
    {
        double GetLength();
    }
    public interface SketchSegment : ISketchSegment { }

    public interface ISketchLine
    {
        SketchPoint IGetStartPoint2();
        SketchPoint IGetEndPoint2();
    }

    public interface ISketchRelation
    {
        int GetRelationType();
        object GetDefinitionEntities();
    }
    public interface SketchRelation : ISketchRelation { }
}
