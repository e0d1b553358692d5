// Stand-in for SolidWorks (the host's documents): parts with features and bodies, assemblies with components,
// configurations, selections, sketch editing, saving back to model files, Pack and Go, persistent ids and rays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using SolidWorks.Interop.sldworks;

namespace SolidWorks.StandIn
{
    internal abstract class DocImpl : ModelDoc2, ModelDoc
    {
        internal readonly AppImpl App;
        internal string Path; internal XElement Source;
        internal readonly List<FeatureImpl> Features = new List<FeatureImpl>();
        internal readonly List<ConfigurationImpl> Configurations = new List<ConfigurationImpl>();
        internal ConfigurationImpl ActiveConfiguration;
        internal readonly SelectionMgrImpl Selection = new SelectionMgrImpl();
        internal readonly ModelViewImpl View = new ModelViewImpl();
        internal readonly ModelWindowImpl Window = new ModelWindowImpl();
        internal readonly SketchManagerImpl Sketches;
        internal double[] Material = { 0.79, 0.82, 0.93, 1, 1, 0.5, 0.4, 0, 0 };
        internal bool Dirty; internal int FileVersion;
        double[] rays = new double[0];
        protected DocImpl(AppImpl app, string path) { App = app; Path = path; Window.Doc = this; Sketches = new SketchManagerImpl(this); }

        internal IEnumerable<FeatureImpl> AllFeatures() => Features.SelectMany(f => new[] { f }.Concat(f.AllSubFeatures()));
        internal FeatureImpl FeatureNamed(string name) => AllFeatures().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        internal virtual IEnumerable<BodyImpl> AllBodies() => Enumerable.Empty<BodyImpl>();
        internal FaceImpl FaceAt(V3 p) => AllBodies().SelectMany(b => b.Faces).FirstOrDefault(f => (f.Surface.Closest(p) - p).Length < 1e-7 && f.Contains(p));

        public bool Visible { get; set; }
        public string GetPathName() => Path;
        public string GetTitle() => System.IO.Path.GetFileName(Path);
        public new abstract int GetType();
        public SketchManager SketchManager => Sketches;
        public FeatureManager FeatureManager => new FeatureManagerImpl(this);
        public ModelDocExtension Extension => new ExtensionImpl(this);
        public SelectionMgr ISelectionManager => Selection;
        public object SelectionManager => Selection;
        public object ActiveView => View;
        public ModelView IActiveView => View;
        public object MaterialPropertyValues { get => Material; set { Material = value as double[] ?? Material; Dirty = true; } }

        // with a sketch open it closes it; otherwise it opens the selected sketch, or a new sketch on the selected planar face
        public void InsertSketch2(bool UpdateEditRebuild)
        {
            if (Sketches.Active != null) { Sketches.Active = null; return; }
            Sketches.Active = Selection.Objects().OfType<FeatureImpl>().FirstOrDefault()?.Sketch;
            var face = Selection.Objects().OfType<FaceImpl>().FirstOrDefault(f => f.Plane != null);
            if (Sketches.Active != null || face == null) return;
            var n = face.OutwardNormal;
            var s = new SketchImpl(this, "Sketch" + (AllFeatures().Count(f => f.TypeName == "ProfileFeature") + 1), "ProfileFeature")
                { ToModel = new Xf(face.Plane.U, n.Cross(face.Plane.U), n, face.Plane.O), Reference = face };
            Features.Add(s); Dirty = true;
            Sketches.Active = s;
        }
        public void EditSketch() => Sketches.Active = Selection.Objects().OfType<FeatureImpl>().FirstOrDefault()?.Sketch ?? Sketches.Active;
        public void ClearSelection() => Selection.Clear();
        public void ClearSelection2(bool All) => Selection.Clear();
        /// <summary>
        /// Draws nothing here, whereas SolidWorks repaints the document's graphics.
        /// </summary>
        public void GraphicsRedraw2() { }
        public bool EditSuppress2() => Suppress(true);
        public bool EditUnsuppress2() => Suppress(false);
        bool Suppress(bool on)
        {
            var feats = Selection.Objects().OfType<FeatureImpl>().ToList();
            foreach (var f in feats) f.SetSuppressed(ActiveConfiguration?.Name, on);
            if (feats.Count > 0) Dirty = true;
            Regenerate();
            return feats.Count > 0;
        }
        // a rebuild regenerates the macro features (the only features whose result the stand-in does not hold)
        internal void Regenerate() { foreach (var b in AllBodies()) b.Regenerate(ActiveConfiguration?.Name); }
        public bool EditRebuild3()
        {
            Regenerate();
            bool ok = true;
            foreach (var f in AllFeatures().Where(f => f.Definition is MacroFeatureDataImpl && !f.IsSuppressedIn(ActiveConfiguration?.Name)).ToList())
                ok &= f.Regenerate();
            return ok;
        }
        public object FeatureByPositionReverse(int Num) => Num >= 0 && Num < Features.Count ? Features[Features.Count - 1 - Num] : null;
        public Feature IFirstFeature() => Features.FirstOrDefault();
        public Configuration IGetActiveConfiguration() => ActiveConfiguration;
        public bool ShowConfiguration2(string ConfigurationName)
        {
            var c = Configurations.FirstOrDefault(x => x.Name == ConfigurationName);
            if (c != null) { ActiveConfiguration = c; Regenerate(); }
            return c != null;
        }
        // views: the orientation is kept; nothing is drawn
        public void ShowNamedView2(string VName, int ViewId) { View.Orientation = Xf.Identity; }
        public void ViewZoomtofit2() { }
        public void ViewZoomToSelection() { }
        public void ViewRotXPlusNinety() => View.Rotate(new V3(1, 0, 0));
        public void ViewRotYPlusNinety() => View.Rotate(new V3(0, 1, 0));
        // a picture of the model is a renderer's work: a blank (white) bitmap of the size asked
        public bool SaveBMP(string FileNameIn, int WidthIn, int HeightIn)
        {
            try { File.WriteAllBytes(FileNameIn, BlankBmp(WidthIn, HeightIn)); return true; }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }
        internal static byte[] BlankBmp(int w, int h)
        {
            int row = (w * 3 + 3) / 4 * 4, size = 54 + row * h;
            var b = new byte[size];
            Action<int, int> put = (at, v) => BitConverter.GetBytes(v).CopyTo(b, at);
            b[0] = (byte)'B'; b[1] = (byte)'M'; put(2, size); put(10, 54); put(14, 40); put(18, w); put(22, h);
            b[26] = 1; b[28] = 24; put(34, row * h);
            for (int i = 54; i < size; i++) b[i] = 255;
            return b;
        }

        // the nearest points of two faces (or edges), searched over points of their boundaries
        public double ClosestDistance(object Object1, object Object2, out object Point1, out object Point2)
        {
            Point1 = Point2 = null;
            Func<object, IEnumerable<V3>> samples = o => o is FaceImpl f ? f.Edges.SelectMany(e => e.Points()) : o is EdgeImpl e2 ? e2.Points() : o is VertexImpl v ? new[] { v.P } : Enumerable.Empty<V3>();
            Func<object, V3, V3> closest = (o, p) => o is FaceImpl f ? V3.From(f.GetClosestPointOn(p.X, p.Y, p.Z)) : o is EdgeImpl e ? e.ClosestPoint(p) : ((VertexImpl)o).P;
            var pairs = samples(Object1).Select(p => (a: p, b: closest(Object2, p))).Concat(samples(Object2).Select(p => (a: closest(Object1, p), b: p))).ToList();
            if (pairs.Count == 0) return -1;
            var best = pairs.OrderBy(x => (x.a - x.b).Length).First();
            Point1 = best.a.Array(); Point2 = best.b.Array();
            return (best.a - best.b).Length;
        }

        // records of 6 doubles: body index, ray index, hit type (1 face, 4 edge), hit point
        public int RayIntersections(object BodiesIn, object BasePointsIn, object VectorsIn, int Options, double HitRadius, double Offset)
        {
            var bodies = ((Array)BodiesIn).Cast<object>().Select(o => (o is DispatchWrapper w ? w.WrappedObject : o) as BodyImpl).ToList();
            double[] pts = BasePointsIn as double[], dirs = VectorsIn as double[];
            var hits = new List<double>();
            for (int b = 0; b < bodies.Count; b++)
                for (int r = 0; bodies[b] != null && r * 3 + 2 < pts.Length; r++)
                {
                    V3 o = new V3(pts[r * 3], pts[r * 3 + 1], pts[r * 3 + 2]), d = new V3(dirs[r * 3], dirs[r * 3 + 1], dirs[r * 3 + 2]).Unit();
                    foreach (var f in bodies[b].Faces)
                        foreach (var t in f.Hits(o + d * Offset, d))
                        {
                            var p = o + d * (t + Offset);
                            hits.AddRange(new[] { b, r, 1, p.X, p.Y, p.Z });
                            if (f.Edges.Any(e => (e.ClosestPoint(p) - p).Length <= HitRadius)) hits.AddRange(new[] { b, r, 4, p.X, p.Y, p.Z });
                        }
                }
            rays = hits.ToArray();
            return rays.Length / 6;
        }
        public object GetRayIntersectionsPoints() => rays;

        /// <summary>
        /// SaveAsVersion is ignored. A failed write returns false with Errors and Warnings still 0,
        /// whereas SolidWorks sets Errors to the reason the save failed.
        /// </summary>
        public bool SaveAs4(string NewName, int SaveAsVersion, int Options, ref int Errors, ref int Warnings)
        {
            Errors = Warnings = 0;
            return SaveTo(NewName, (Options & 2) != 0, (Options & 4) != 0);
        }
        public bool Save3(int Options, ref int Errors, ref int Warnings) { Errors = Warnings = 0; return SaveTo(Path, false, (Options & 4) != 0); }
        public bool GetSaveFlag() => Dirty;

        // writes the model file (with the features inserted since it was read); without Copy the document takes the new name
        internal bool SaveTo(string file, bool copy, bool referenced)
        {
            try
            {
                file = System.IO.Path.GetFullPath(file);
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                var x = ToXml(System.IO.Path.GetDirectoryName(file), referenced);
                if (ModelFile.IsStep(file)) File.WriteAllText(file, ModelFile.Step(x, file)); else x.Save(file);
                if (!copy) { Path = file; Dirty = false; }
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }
        internal virtual XElement ToXml(string dir, bool referenced)
        {
            var x = new XElement(Source);
            x.Elements("feature").Remove();
            x.Add(Features.Select(f => f.ToXml()));
            return x;
        }

        // persistent ids: the kind and place of an object in this document's model, as bytes
        internal byte[] PersistId(object o)
        {
            var bodies = AllBodies().ToList();
            string id = null;
            if (o is FeatureImpl f) id = "T:" + f.Name;
            else if (o is FaceImpl fa) id = $"F:{bodies.IndexOf(fa.Body)}:{fa.Body.Faces.IndexOf(fa)}";
            else if (o is EdgeImpl e) id = $"E:{bodies.IndexOf(e.Body)}:{e.Body.Edges.IndexOf(e)}";
            else if (o is VertexImpl v) id = $"V:{bodies.IndexOf(v.Body)}:{v.Body.Vertices.IndexOf(v)}";
            else if (o is SketchLineImpl l) id = $"L:{l.Sketch.Feature.Name}:{l.Sketch.Lines.IndexOf(l)}";
            else if (o is SketchPointImpl p) id = $"P:{p.Sketch.Feature.Name}:{p.Sketch.Points.IndexOf(p)}";
            else if (o is ComponentImpl c) id = "C:" + c.Name2;
            return id == null ? null : Encoding.UTF8.GetBytes(id);
        }
        internal object ByPersistId(byte[] bytes, out int error)
        {
            error = 3;   // invalid
            if (bytes == null) return null;
            var parts = Encoding.UTF8.GetString(bytes).Split(':');
            if (parts.Length < 2) return null;
            object found = null;
            try
            {
                var bodies = AllBodies().ToList();
                Func<int, BodyImpl> body = i => bodies[i];
                switch (parts[0])
                {
                    case "T": found = FeatureNamed(parts[1]); break;
                    case "F": found = body(int.Parse(parts[1])).Faces[int.Parse(parts[2])]; break;
                    case "E": found = body(int.Parse(parts[1])).Edges[int.Parse(parts[2])]; break;
                    case "V": found = body(int.Parse(parts[1])).Vertices[int.Parse(parts[2])]; break;
                    case "L": found = FeatureNamed(parts[1])?.Sketch?.Lines[int.Parse(parts[2])]; break;
                    case "P": found = FeatureNamed(parts[1])?.Sketch?.Points[int.Parse(parts[2])]; break;
                    case "C": found = (this as AssemblyDocImpl)?.AllComponents().FirstOrDefault(c => c.Name2 == parts[1]); break;
                }
            }
            catch (ArgumentOutOfRangeException) { found = null; }
            catch (FormatException) { return null; }
            error = found == null ? 2 : 0;   // deleted, ok
            return found;
        }
    }

    internal sealed class PartDocImpl : DocImpl, IPartDoc
    {
        internal readonly List<BodyImpl> Bodies = new List<BodyImpl>();
        internal PartDocImpl(AppImpl app, string path) : base(app, path) { }
        public override int GetType() => 1;
        internal override IEnumerable<BodyImpl> AllBodies() => Bodies;
        public object GetBodies2(int BodyType, bool BVisibleOnly) =>
            Bodies.Where(b => (BodyType == -1 || b.Type == BodyType) && !(BVisibleOnly && b.Hidden)).Cast<object>().ToArray();

        // turning a solid into sheet metal is a kernel's work; the stand-in records it as SolidWorks does in the
        // feature tree, with the thickness of the thinnest extent of the body whose face is selected (the fixed face)
        public bool InsertBends2(double Radius, string UseBendTable, double KFactor, double BendAllowance, bool UseAutoRelief, double OffsetRatio, bool SetFlattenBends)
        {
            var body = Selection.Objects().OfType<FaceImpl>().Select(f => f.Body).FirstOrDefault(b => b.Type == 0 && Bodies.Contains(b));
            if (body == null || AllFeatures().Any(f => f.TypeName.ToLower() == "sheetmetal")) return false;
            var box = (double[])body.GetBodyBox();
            var thickness = Enumerable.Range(0, 3).Min(i => box[i + 3] - box[i]);
            var sm = new FeatureImpl(this, "Sheet-Metal1", "SheetMetal") { Definition = new SheetMetalDataImpl() };
            ((SheetMetalDataImpl)sm.Definition).Values["Thickness"] = thickness.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            ((SheetMetalDataImpl)sm.Definition).Values["BendRadius"] = Radius.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            Features.Add(sm);
            Features.Add(new FeatureImpl(this, "Flatten-Bends1", "FlattenBends"));
            Features.Add(new FeatureImpl(this, "Process-Bends1", "ProcessBends"));
            Dirty = true;
            return true;
        }
        /// <summary>
        /// MakeRefSurface and Options are ignored: the feature always holds a full copy of the body
        /// as a new solid body.
        /// </summary>
        public Feature CreateFeatureFromBody3(object Body, bool MakeRefSurface, int Options)
        {
            var src = Body as BodyImpl; if (src == null) return null;
            var f = new FeatureImpl(this, "Imported" + (Features.Count(x => x.TypeName == "BaseBody") + 1), "BaseBody");
            var b = (BodyImpl)src.ICopy(); b.Doc = this; b.Name = "Body" + (Bodies.Count + 1);
            foreach (var face in b.Faces) { face.Feature = f; f.Faces.Add(face); }
            foreach (var e in b.Edges) e.Body = b;
            foreach (var v in b.Vertices) v.Body = b;
            f.Body = b; Bodies.Add(b); Features.Add(f); Dirty = true;
            return f;
        }
    }

    internal sealed class AssemblyDocImpl : DocImpl, IAssemblyDoc
    {
        internal readonly List<ComponentImpl> Components = new List<ComponentImpl>();
        internal ComponentImpl EditTarget;
        internal AssemblyDocImpl(AppImpl app, string path) : base(app, path) { }
        public override int GetType() => 2;
        internal IEnumerable<ComponentImpl> AllComponents() => Components.SelectMany(c => new[] { c }.Concat(c.Descendants()));
        public object GetComponents(bool ToplevelOnly) => (ToplevelOnly ? Components : AllComponents()).Cast<object>().ToArray();
        public Component2 GetComponentByName(string CompName) => AllComponents().FirstOrDefault(c => string.Equals(c.Name2, CompName, StringComparison.OrdinalIgnoreCase));
        // editing a part in the assembly's context: the selected component's part
        public int EditPart2(bool Silent, bool AllowReadOnly, ref int Information)
        {
            EditTarget = Selection.Objects().OfType<ComponentImpl>().FirstOrDefault();
            Information = 0;
            return EditTarget != null && EditTarget.Doc is PartDocImpl ? 0 : 1;
        }
        public void EditAssembly() { EditTarget = null; }
        // the box of every shown component's bodies, placed
        public object GetBox(int Options)
        {
            var placed = AllComponents().Where(c => !c.IsHidden(true) && c.Doc is PartDocImpl)
                .SelectMany(c => ((PartDocImpl)c.Doc).Bodies.Select(b => (c.World, b))).ToList();
            if (placed.Count == 0) return new double[6];   // nothing to bound: a zero box
            return BodyImpl.Box(d => placed.Select(p => p.World.Point(p.b.Extreme(p.World.Inverse().Vector(d)))).OrderByDescending(q => q.Dot(d)).First());
        }
        internal override XElement ToXml(string dir, bool referenced)
        {
            var x = base.ToXml(dir, referenced);
            // the copy keeps the order of the component elements read
            foreach (var (src, ce) in Source.Descendants("component").Zip(x.Descendants("component"), (a, b) => (a, b)).ToList())
            {
                var c = AllComponents().FirstOrDefault(k => k.Source == src);
                if (c?.Doc == null) continue;
                var target = referenced ? System.IO.Path.Combine(dir, System.IO.Path.GetFileName(c.Doc.Path)) : c.Doc.Path;
                if (referenced && !string.Equals(target, c.Doc.Path, StringComparison.OrdinalIgnoreCase)) c.Doc.SaveTo(target, true, true);
                ce.SetAttributeValue("file", referenced ? System.IO.Path.GetFileName(target) : target);
            }
            return x;
        }
    }

    internal sealed class ComponentImpl : Component2
    {
        internal AssemblyDocImpl Owner; internal ComponentImpl Parent; internal DocImpl Doc; internal string File;
        internal Xf Local = Xf.Identity; internal bool Suppressed, HiddenFlag; internal XElement Source;
        internal readonly List<ComponentImpl> Children = new List<ComponentImpl>();
        internal Xf World => Parent == null ? Local : Local.Then(Parent.World);
        internal IEnumerable<ComponentImpl> Descendants() => Children.SelectMany(c => new[] { c }.Concat(c.Descendants()));

        public string Name2 { get; set; }
        public string ReferencedConfiguration { get; set; }
        public MathTransform Transform2
        {
            get => new MathTransformImpl(World);
            set { var w = ((MathTransformImpl)value).X; Local = Parent == null ? w : w.Then(Parent.World.Inverse()); Owner.Dirty = true; }
        }
        public string GetPathName() => Doc?.Path ?? File;
        public bool IsSuppressed() => Suppressed || (Parent != null && Parent.IsSuppressed());
        public bool IsHidden(bool ConsiderSuppressed) => HiddenFlag || (ConsiderSuppressed && IsSuppressed());
        // a suppressed component has no document loaded
        public ModelDoc2 IGetModelDoc() => IsSuppressed() ? null : Doc;
        public object GetModelDoc2() => IGetModelDoc();
        public Component2 GetParent() => Parent;
        public bool Select4(bool Append, SelectData Data, bool ShowPopup) => Owner.Selection.Select(this, Append, Data?.Mark ?? 0);
    }

    internal sealed class ExtensionImpl : ModelDocExtension
    {
        readonly DocImpl doc;
        internal ExtensionImpl(DocImpl d) { doc = d; }
        public object GetPersistReference3(object Dispatch) => doc.PersistId(Dispatch);
        public object GetObjectByPersistReference3(object PersistId, out int ErrorCode) => doc.ByPersistId(PersistId as byte[], out ErrorCode);
        // by name: features (any type naming a feature kind) and components; by point: faces
        public bool SelectByID2(string Name, string Type, double X, double Y, double Z, bool Append, int Mark, Callout Callout, int SelectOption)
        {
            object o = null;
            var type = (Type ?? "").ToUpperInvariant();
            if (type == "COMPONENT") o = (doc as AssemblyDocImpl)?.GetComponentByName(Name);
            else if (type == "FACE") o = doc.FaceAt(new V3(X, Y, Z));
            else o = doc.FeatureNamed(Name);
            return o != null && doc.Selection.Select(o, Append, Mark < 0 ? 0 : Mark);
        }
        public bool SaveAs(string Name, int Version, int Options, object ExportData, ref int Errors, ref int Warnings)
        {
            Errors = Warnings = 0;
            return doc.SaveTo(Name, (Options & 2) != 0, (Options & 4) != 0);
        }
        public PackAndGo GetPackAndGo() => new PackAndGoImpl(doc);
        public bool SavePackAndGo(PackAndGo PackAndGo) => ((PackAndGoImpl)PackAndGo).Save();
        // a model file written by a later SolidWorks than this one
        public bool IsFutureVersion() => doc.FileVersion > int.Parse(doc.App.Revision.Split('.')[0]);
        // the stand-in shares one object between a part and its use in an assembly
        public object GetCorresponding(object Entity) => Entity;
    }

    internal sealed class FeatureManagerImpl : FeatureManager
    {
        readonly DocImpl doc;
        internal FeatureManagerImpl(DocImpl d) { doc = d; }
        // a macro feature: its class is found by ProgId and regenerated, as SolidWorks does on insertion
        public Feature InsertMacroFeature3(string BaseName, string ProgId, object MacroMethods, object ParamNames, object ParamTypes, object ParamValues,
            object DimTypes, object DimValues, object EditBodies, object IconFiles, int Options)
        {
            var data = new MacroFeatureDataImpl { BaseName = BaseName, ProgId = ProgId };
            data.SetParameters(ParamNames, ParamTypes, ParamValues);
            var f = new FeatureImpl(doc, BaseName + (doc.AllFeatures().Count(x => (x.Definition as MacroFeatureDataImpl)?.BaseName == BaseName) + 1), "MacroFeature") { Definition = data };
            doc.Features.Add(f); doc.Dirty = true;
            doc.Selection.Clear();
            f.Regenerate();
            return f;
        }
        public bool EditRollback(int Position, string FeatureName)
        {
            var target = doc.Features.FindIndex(f => f.Name == FeatureName);
            if (target < 0) return false;
            // swMoveRollbackBarToAfterFeature: everything after the feature is rolled back
            for (int i = 0; i < doc.Features.Count; i++) doc.Features[i].RolledBack = Position == 4 ? i > target : i >= target;
            return true;
        }
        // a knit surface and a thickened solid are a kernel's work: the stand-in records the features on the marked faces
        public Feature InsertSewRefSurface(bool SeedOnly, bool MergeEntities, bool CreateSolid, double GapTolerance, double KnitTolerance) => Record("Surface-Knit", "SewRefSurface");
        public Feature FeatureBossThicken(double Thickness, int Direction, int FaceIndex, bool FillVolume, bool Merge, bool UseFeatScope, bool UseAutoSelect) => Record("Thicken", "Thicken");
        Feature Record(string name, string type)
        {
            var faces = doc.Selection.Objects().OfType<FaceImpl>().ToList();
            if (faces.Count == 0) return null;
            var f = new FeatureImpl(doc, name + (doc.Features.Count(x => x.TypeName == type) + 1), type);
            f.Faces.AddRange(faces);
            doc.Features.Add(f); doc.Dirty = true;
            return f;
        }
    }

    internal sealed class SketchManagerImpl : SketchManager
    {
        readonly DocImpl doc; internal SketchImpl Active;
        internal SketchManagerImpl(DocImpl d) { doc = d; }
        public Sketch ActiveSketch => Active;
        public bool AddToDB { get; set; }
        // opens a new 3D sketch, or closes the one open
        public void Insert3DSketch(bool UpdateEditRebuild)
        {
            if (Active != null) { Active = null; return; }
            var f = new SketchImpl(doc, "3DSketch" + (doc.Features.Count(x => x.TypeName == "3DProfileFeature") + 1), "3DProfileFeature") { Is3DSketch = true };
            doc.Features.Add(f); doc.Dirty = true;
            Active = f;
        }
        public SketchPoint CreatePoint(double X, double Y, double Z)
        {
            if (Active == null) return null;
            var p = new SketchPointImpl(Active, new V3(X, Y, Z));
            Active.Points.Add(p); doc.Dirty = true;
            return p;
        }
    }

    internal sealed class SelectionMgrImpl : SelectionMgr
    {
        readonly List<(object o, int mark)> items = new List<(object, int)>();
        internal IEnumerable<object> Objects() => items.Select(i => i.o);
        internal bool Select(object o, bool append, int mark)
        {
            if (!append) items.Clear();
            items.RemoveAll(i => i.o == o);
            items.Add((o, mark));
            return true;
        }
        internal bool Remove(object o) => items.RemoveAll(i => i.o == o) > 0;
        internal void Clear() => items.Clear();
        IList<(object o, int mark)> Marked(int mark) => items.Where(i => mark == -1 || i.mark == mark).ToList();
        public int GetSelectedObjectCount2(int Mark) => Marked(Mark).Count;
        public object GetSelectedObject6(int Index, int Mark) { var m = Marked(Mark); return Index >= 1 && Index <= m.Count ? m[Index - 1].o : null; }
        public SelectData CreateSelectData() => new SelectDataImpl();
    }

    internal sealed class SelectDataImpl : SelectData
    {
        public int Mark { get; set; }
    }

    // Pack and Go: the document and the documents it references, copied into one folder or one Zip file.
    internal sealed class PackAndGoImpl : PackAndGo
    {
        readonly DocImpl doc; readonly List<string> external = new List<string>(); string folder; bool flatten;
        internal PackAndGoImpl(DocImpl d) { doc = d; }
        IEnumerable<DocImpl> Docs() => new[] { doc }.Concat((doc as AssemblyDocImpl)?.AllComponents().Select(c => c.Doc).Where(d => d != null) ?? Enumerable.Empty<DocImpl>()).Distinct();
        public int GetDocumentNamesCount() => Docs().Count();
        public bool GetDocumentNames(out object Names) { Names = Docs().Select(d => d.Path).ToArray(); return true; }
        public bool AddExternalDocuments(object ExternalDocuments)
        {
            foreach (var o in (ExternalDocuments as Array) ?? new object[0])
            {
                var s = o is BStrWrapper w ? w.WrappedObject : o as string;
                if (s != null && !external.Contains(s)) external.Add(s);
            }
            return true;
        }
        /// <summary>
        /// Flatten is stored but never read. Save always writes every document directly into the
        /// one folder, while in SolidWorks the flag chooses between keeping the folder structure
        /// and flattening it.
        /// </summary>
        public bool SetSaveToName(bool Flatten, string FolderName) { flatten = Flatten; folder = FolderName; return !string.IsNullOrEmpty(FolderName); }
        // into the folder named, or into the Zip file named (.zip): its documents then are written in a folder of their own first
        internal bool Save()
        {
            if (string.IsNullOrEmpty(folder)) return false;
            bool zip = string.Equals(System.IO.Path.GetExtension(folder), ".zip", StringComparison.OrdinalIgnoreCase);
            var dir = zip ? System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName()) : folder;
            Directory.CreateDirectory(dir);
            bool ok = true;
            foreach (var d in Docs()) ok &= d.SaveTo(System.IO.Path.Combine(dir, System.IO.Path.GetFileName(d.Path)), true, d == doc);
            foreach (var f in external.Where(File.Exists).Where(f => !Docs().Any(d => string.Equals(d.Path, System.IO.Path.GetFullPath(f), StringComparison.OrdinalIgnoreCase))))
                File.Copy(f, System.IO.Path.Combine(dir, System.IO.Path.GetFileName(f)), true);
            if (!zip) return ok;
            if (File.Exists(folder)) File.Delete(folder);
            System.IO.Compression.ZipFile.CreateFromDirectory(dir, folder);
            Directory.Delete(dir, true);
            return ok;
        }
    }
}
