// Stand-in for SolidWorks (the host's feature tree): features with their type names, suppression per configuration,
// definition data read from the model file, sub-features, faces and bodies; sketches with points, lines and relations;
// macro features whose classes are found by ProgId and regenerated or edited.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace SolidWorks.StandIn
{
    internal class FeatureImpl : Ent, Feature
    {
        internal readonly DocImpl Doc; internal string TypeName, OldTypeName;
        internal readonly List<FeatureImpl> Subs = new List<FeatureImpl>();
        internal readonly List<FaceImpl> Faces = new List<FaceImpl>();
        internal readonly List<string> ParentNames = new List<string>();
        internal readonly HashSet<string> SuppressedIn = new HashSet<string>(); // configuration names, or "*" for all
        internal FeatureImpl Owner; internal object Definition; internal BodyImpl Body;
        internal SketchImpl Sketch => this as SketchImpl;
        internal bool RolledBack; internal int ErrorCode; internal bool Warning; internal XElement Source;
        internal FeatureImpl(DocImpl doc, string name, string type) { Doc = doc; Name = name; TypeName = type; }
        internal override DocImpl OwnerDoc => Doc;
        internal IEnumerable<FeatureImpl> AllSubFeatures() => Subs.SelectMany(s => new[] { s }.Concat(s.AllSubFeatures()));
        internal bool IsSuppressedIn(string config) => SuppressedIn.Contains("*") || (config != null && SuppressedIn.Contains(config)) || (Owner != null && Owner.IsSuppressedIn(config));
        internal void SetSuppressed(string config, bool on)
        {
            if (on) SuppressedIn.Add(config ?? "*");
            else { SuppressedIn.Remove("*"); if (config != null) SuppressedIn.Remove(config); }
        }
        List<FeatureImpl> Siblings => Owner?.Subs ?? Doc.Features;
        FeatureImpl Next => Siblings.IndexOf(this) is int i && i >= 0 && i + 1 < Siblings.Count ? Siblings[i + 1] : null;

        public string Name { get; set; }
        public string GetTypeName() => OldTypeName ?? TypeName;
        public string GetTypeName2() => TypeName;
        public object GetDefinition() => Definition;
        public object IGetDefinition() => Definition;
        /// <summary>
        /// TopDoc and Component are ignored here. SolidWorks uses them when the feature is edited
        /// in an assembly's context.
        /// </summary>
        public bool ModifyDefinition(object Definition, object TopDoc, object Component)
        {
            this.Definition = Definition ?? this.Definition; Doc.Dirty = true;
            return Definition is MacroFeatureDataImpl ? Regenerate() : true;
        }
        public Feature IGetNextFeature() => Owner == null ? Next : null;
        public IFeature IGetFirstSubFeature() => Subs.FirstOrDefault();
        public Feature IGetNextSubFeature() => Owner != null ? Next : null;
        public object GetFirstSubFeature() => IGetFirstSubFeature();
        public object GetNextSubFeature() => IGetNextSubFeature();
        public object GetParents()
        {
            var p = ParentNames.Select(Doc.FeatureNamed).Where(f => f != null).Cast<object>().ToArray();
            return p.Length == 0 ? null : p;
        }
        public object GetSpecificFeature2() => (object)Sketch ?? Definition;
        public object GetFaces() => Faces.Count == 0 ? null : Faces.Cast<object>().ToArray();
        public Body IGetBody() => Body;
        public Body2 IGetBody2() => Body;
        public bool Select2(bool Append, int Mark) => Doc.Selection.Select(this, Append, Mark < 0 ? 0 : Mark);
        public bool MakeSubFeature(Feature SubFeature)
        {
            var sub = SubFeature as FeatureImpl;
            if (sub == null || sub == this || sub.Doc != Doc) return false;
            sub.Siblings.Remove(sub); sub.Owner = this; Subs.Add(sub); Doc.Dirty = true;
            return true;
        }
        /// <summary>
        /// Config_opt, Config_count and Config_names are ignored here, and the answer is only for
        /// the active configuration. SolidWorks uses those arguments to choose which configurations
        /// to report.
        /// </summary>
        public bool IIsSuppressed2(int Config_opt, int Config_count, ref string Config_names) => IsSuppressedIn(Doc.ActiveConfiguration?.Name);
        public bool IsRolledBack() => RolledBack;
        public int GetErrorCode2(out bool IsWarning) { IsWarning = Warning; return ErrorCode; }

        // the host's part for macro features: the class registered under the ProgId regenerates or edits it
        internal bool Regenerate()
        {
            var data = Definition as MacroFeatureDataImpl;
            var cls = data == null ? null : Doc.App.MacroClass(data.ProgId);
            var result = cls?.Regenerate(Doc.App, Doc, this);
            // Only a result of true counts as success here, and any other result sets the code 1.
            // In SolidWorks a macro feature's Regenerate may also succeed by returning a body or
            // an array of bodies, or return a string as its error message.
            ErrorCode = result is bool ok && ok ? (int)swFeatureError_e.swFeatureErrorNoError : 1;
            return ErrorCode == 0;
        }
        internal object Edit()
        {
            var data = Definition as MacroFeatureDataImpl;
            var cls = data == null ? null : Doc.App.MacroClass(data.ProgId);
            return cls?.Edit(Doc.App, Doc, this);
        }

        // back to the model file's form (geometry and data kept from the file; state and sub-features as they are now)
        internal XElement ToXml()
        {
            var x = Source == null ? new XElement("feature") : new XElement(Source);
            x.Elements("feature").Remove();
            x.SetAttributeValue("name", Name); x.SetAttributeValue("type", TypeName);
            x.SetAttributeValue("suppressed", SuppressedIn.Count == 0 ? null : string.Join(",", SuppressedIn.Select(c => c == "*" ? "true" : c)));
            if (Source == null && Definition is DataBag bag)
                x.Add(new XElement("data", bag.Values.Select(kv => new XAttribute(kv.Key, kv.Value)),
                    (bag as MacroFeatureDataImpl)?.Parameters.Select(p => new XElement("param", new XAttribute("name", p.Key), new XAttribute("value", p.Value)))));
            if (Source == null && Sketch != null)
                x.Add(new XElement("sketch", new XAttribute("threeD", Sketch.Is3DSketch), new XAttribute("origin", Sketch.ToModel.T),
                    new XAttribute("xDir", Sketch.ToModel.R0), new XAttribute("normal", Sketch.ToModel.R2), Sketch.Points.Where(p => !Sketch.Lines.Any(l => l.Start == p || l.End == p))
                    .Select(p => new XElement("point", new XAttribute("x", p.X), new XAttribute("y", p.Y), new XAttribute("z", p.Z)))));
            x.Add(Subs.Select(s => s.ToXml()));
            return x;
        }
    }

    // Feature definition data: the values the model file gives (lengths in metres, angles in degrees).
    internal class DataBag
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal FeatureImpl Feature;
        protected string S(string n) => Values.TryGetValue(n, out var v) ? v : null;
        protected double D(string n) => double.TryParse(S(n), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        protected double Rad(string n) => D(n) * Math.PI / 180;
        protected void Set(string n, double v) => Values[n] = v.ToString("R", CultureInfo.InvariantCulture);
        protected void SetRad(string n, double v) => Set(n, v * 180 / Math.PI);
        protected int Enum<T>(string n) where T : struct => int.TryParse(S(n), out var i) ? i : System.Enum.TryParse<T>(S(n), true, out var e) ? Convert.ToInt32(e) : 0;
    }

    internal sealed class MacroFeatureDataImpl : DataBag, IMacroFeatureData
    {
        internal string BaseName { get => S("BaseName"); set => Values["BaseName"] = value; }
        internal string ProgId { get => S("ProgId"); set => Values["ProgId"] = value; }
        internal readonly List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>();
        public string GetBaseName() => BaseName;
        /// <summary>
        /// ParamTypes is ignored and every value is kept as a string. SolidWorks keeps the type
        /// given for each parameter.
        /// </summary>
        public void SetParameters(object ParamNames, object ParamTypes, object ParamValues)
        {
            var names = ParamNames as string[] ?? new string[0]; var values = ParamValues as string[] ?? new string[0];
            Parameters.Clear();
            for (int i = 0; i < names.Length; i++) Parameters.Add(new KeyValuePair<string, string>(names[i], i < values.Length ? values[i] : ""));
        }
        public bool GetStringByName(string Name, out string Value)
        {
            var p = Parameters.FirstOrDefault(x => x.Key == Name);
            Value = p.Value;
            return p.Key != null;
        }
    }

    internal sealed class MirrorPatternDataImpl : DataBag, IMirrorPatternFeatureData
    {
        // the patterned features, named in "PatternFeatures" (comma separated)
        public object PatternFeatureArray
        {
            get => (S("PatternFeatures") ?? "").Split(',').Select(n => Feature.Doc.FeatureNamed(n.Trim())).Where(f => f != null).Cast<object>().ToArray();
            set => Values["PatternFeatures"] = string.Join(",", ((object[])value).OfType<FeatureImpl>().Select(f => f.Name));
        }
    }

    internal sealed class WizardHoleDataImpl : DataBag, WizardHoleFeatureData2
    {
        public int Type { get => Enum<swWzdHoleTypes_e>("Type"); set => Values["Type"] = value.ToString(); }
        public string FastenerSize => S("FastenerSize");
        public double Diameter { get => D("Diameter"); set => Set("Diameter", value); }
        public double Depth { get => D("Depth"); set => Set("Depth", value); }
        public double CounterSinkAngle { get => Rad("CounterSinkAngle"); set => SetRad("CounterSinkAngle", value); }
        public double HoleDiameter { get => D("HoleDiameter"); set => Set("HoleDiameter", value); }
        public double HoleDepth { get => D("HoleDepth"); set => Set("HoleDepth", value); }
        public double ThruHoleDiameter { get => D("ThruHoleDiameter"); set => Set("ThruHoleDiameter", value); }
        public double ThruHoleDepth { get => D("ThruHoleDepth"); set => Set("ThruHoleDepth", value); }
        public double FarCounterSinkAngle { get => Rad("FarCounterSinkAngle"); set => SetRad("FarCounterSinkAngle", value); }
        public double NearCounterSinkAngle { get => Rad("NearCounterSinkAngle"); set => SetRad("NearCounterSinkAngle", value); }
        public double TapDrillDiameter { get => D("TapDrillDiameter"); set => Set("TapDrillDiameter", value); }
        public double TapDrillDepth { get => D("TapDrillDepth"); set => Set("TapDrillDepth", value); }
        public double ThruTapDrillDiameter { get => D("ThruTapDrillDiameter"); set => Set("ThruTapDrillDiameter", value); }
        public double ThruTapDrillDepth { get => D("ThruTapDrillDepth"); set => Set("ThruTapDrillDepth", value); }
    }

    internal sealed class SheetMetalDataImpl : DataBag, SheetMetalFeatureData
    {
        public double Thickness { get => D("Thickness"); set => Set("Thickness", value); }
    }

    // A bend: its angle and radius, and the bend lines of the flat pattern (the lines of the bend feature's sketch).
    internal sealed class OneBendDataImpl : DataBag, OneBendFeatureData
    {
        bool accessed;
        IEnumerable<SketchLineImpl> Lines => new[] { Feature }.Concat(Feature.AllSubFeatures()).Where(f => f.Sketch != null).SelectMany(f => f.Sketch.Lines);
        public double BendAngle { get => Rad("BendAngle"); set => SetRad("BendAngle", value); }
        public double BendRadius { get => D("BendRadius"); set => Set("BendRadius", value); }
        public object FlatPatternSketchSegments => Lines.Cast<object>().ToArray();
        public SketchSegment FlatPatternSketchSegment => Lines.FirstOrDefault();
        public object FlatPatternSketchSegments2 => Lines.Cast<object>().ToArray();
        /// <summary>
        /// The flag set here is never read, and nothing is rolled back. In SolidWorks,
        /// AccessSelections rolls the model back so the feature's selections can be changed, and
        /// ReleaseSelectionAccess restores it.
        /// </summary>
        public bool AccessSelections(object TopDoc, object Component) { accessed = true; return true; }
        public void ReleaseSelectionAccess() { accessed = false; }
    }

    internal sealed class FlatPatternDataImpl : DataBag, FlatPatternFeatureData
    {
        // the fixed face, given in the model file by a point on it ("FixedFace")
        public object FixedFace { get => Feature.Doc.FaceAt(V3.From(ModelFile.Numbers(S("FixedFace")))); set { } }
        /// <summary>
        /// Always gives true and rolls nothing back, unlike SolidWorks, where AccessSelections
        /// rolls the model back to the feature.
        /// </summary>
        public bool AccessSelections(object TopDoc, object Component) => true;
        public void ReleaseSelectionAccess() { }
    }

    internal sealed class HemDataImpl : DataBag, IHemFeatureData
    {
        enum HemTypes { Open, Closed, TearDrop, Rolled, Double }
        public int Type { get => Enum<HemTypes>("Type"); set => Values["Type"] = value.ToString(); }
    }

    internal sealed class JogDataImpl : DataBag, IJogFeatureData
    {
        public double OffsetDistance { get => D("OffsetDistance"); set => Set("OffsetDistance", value); }
    }

    // A sketch feature (as in SolidWorks, one object is both): points and lines in its own coordinates, placed by ToModel.
    internal sealed class SketchImpl : FeatureImpl, Sketch
    {
        internal FeatureImpl Feature => this;
        internal readonly List<SketchPointImpl> Points = new List<SketchPointImpl>();
        internal readonly List<SketchLineImpl> Lines = new List<SketchLineImpl>();
        internal readonly List<SketchRelationImpl> Relations = new List<SketchRelationImpl>();
        internal Xf ToModel = Xf.Identity; internal bool Is3DSketch; internal int Slots; internal object Reference;
        internal SketchImpl(DocImpl doc, string name, string type) : base(doc, name, type) { }
        public MathTransform ModelToSketchTransform { get => new MathTransformImpl(ToModel.Inverse()); set => ToModel = ((MathTransformImpl)value).X.Inverse(); }
        public bool Is3D() => Is3DSketch;
        public object GetSketchPoints2() => Points.Cast<object>().ToArray();
        public int GetSketchPointsCount2() => Points.Count;
        public int GetSketchSlotCount() => Slots;
        // per line: colour, type, font, width, layer, layer override (none kept here), start xyz, end xyz
        public object GetLines2(short ConvertToModel) => Lines.SelectMany(l =>
        {
            V3 a = ConvertToModel != 0 ? l.Start.Model : l.Start.Local, b = ConvertToModel != 0 ? l.End.Model : l.End.Local;
            return new double[6].Concat(a.Array()).Concat(b.Array());
        }).ToArray();
        public object GetReferenceEntity(ref int EntityType)
        {
            EntityType = Reference is FaceImpl ? (int)swSelectType_e.swSelFACES : 0;
            return Reference;
        }
    }

    internal sealed class SketchPointImpl : Ent, SketchPoint
    {
        internal readonly SketchImpl Sketch; internal V3 Local;
        internal SketchPointImpl(SketchImpl s, V3 local) { Sketch = s; Local = local; }
        internal override DocImpl OwnerDoc => Sketch.Feature.Doc;
        internal V3 Model => Sketch.ToModel.Point(Local);
        public double X { get => Local.X; set => Local = new V3(value, Local.Y, Local.Z); }
        public double Y { get => Local.Y; set => Local = new V3(Local.X, value, Local.Z); }
        public double Z { get => Local.Z; set => Local = new V3(Local.X, Local.Y, value); }
        public Sketch GetSketch() => Sketch;
        public object GetRelations() => Sketch.Relations.Where(r => r.Entities.Contains(this)).Cast<object>().ToArray();
        public object GetID() => new[] { Sketch.Feature.Doc.AllFeatures().ToList().IndexOf(Sketch.Feature), Sketch.Points.IndexOf(this) };
    }

    internal sealed class SketchLineImpl : Ent, SketchSegment, ISketchLine
    {
        internal readonly SketchImpl Sketch; internal readonly SketchPointImpl Start, End;
        internal SketchLineImpl(SketchImpl s, SketchPointImpl a, SketchPointImpl b) { Sketch = s; Start = a; End = b; }
        internal override DocImpl OwnerDoc => Sketch.Feature.Doc;
        public double GetLength() => (End.Model - Start.Model).Length;
        public SketchPoint IGetStartPoint2() => Start;
        public SketchPoint IGetEndPoint2() => End;
    }

    internal sealed class SketchRelationImpl : SketchRelation
    {
        internal int Type; internal readonly List<object> Entities = new List<object>();
        public int GetRelationType() => Type;
        public object GetDefinitionEntities() => Entities.ToArray();
    }
}
