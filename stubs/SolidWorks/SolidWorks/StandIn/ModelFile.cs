// Stand-in for SolidWorks (the host's file reading): a document is opened from a small XML model file.
//
// Model file format (lengths in metres, angles in degrees, points and vectors as "x y z"):
//
//   <part version="31" color="r g b">            or <assembly ...>; version: the SolidWorks major version that wrote it
//     <configuration name="Default"/>            configurations, the first active (none: one named "Default")
//     <body name="Body1" sheet="true"/>          optional: a sheet body, or a body declared before its geometry
//     <feature name="Boss-Extrude1" type="Extrusion"       type: what GetTypeName2 answers (typeName: GetTypeName, if other)
//              suppressed="true" or "Cfg1,Cfg2"  rolledBack="true"  error="2" warning="true"  parents="Sketch1,Plane1">
//       <data Name="value" .../>                 definition data by type: SheetMetal Thickness; HoleWzd Type (a swWzdHoleTypes_e
//                                                name), FastenerSize, Diameter, Depth, CounterSinkAngle, ...; OneBend/SketchBend
//                                                BendAngle, BendRadius (bend lines: the lines of its sketch); FlatPattern
//                                                FixedFace="point on it"; Hem Type (Open, Closed, TearDrop, Rolled, Double);
//                                                Jog OffsetDistance; MirrorPattern PatternFeatures="a,b";
//                                                MacroFeature BaseName, ProgId, with <param name="" value=""/> children
//       <sketch threeD="false" origin="0 0 0" xDir="1 0 0" normal="0 0 1" slots="0" on="point on the face it lies on">
//         <point x="" y="" z="" on="point on a face it is coincident with"/>    sketch coordinates
//         <line x1="" y1="" z1="" x2="" y2="" z2=""/>
//       </sketch>
//       <box min="x y z" size="dx dy dz" body="Body1"/>      the geometry the feature makes (its faces belong to it);
//       <plate min="x y z" size="dx dy dz"/>                 body: which body (default Body1)
//       <hole center="x y z" axis="x y z" radius="r" depth="d"/>      from a face along axis into the material; no depth: through;
//                                                csink="r" angle="90": countersunk, a cone from radius csink at the face
//       <rod center="x y z" axis="x y z" radius="r" height="h"/>      a closed cylinder (a pin, a turned part)
//       <fillet at="x y z" radius="r"/>          rounds the convex edge through the point between two perpendicular planar faces
//       <boss center="x y z" axis="x y z" radius="r" height="h"/>     standing on a face along axis
//       <bend center="x y z" axis="x y z" start="x y z" radius="inner r" thickness="t" angle="90" width="w"/>
//                                                a ring sector about the axis line through center, from the radial direction
//                                                start by angle, along axis for width; it joins plates whose ends meet its ends
//       <feature .../>                           sub-features
//     </feature>
//                                                the geometry of a FlatPattern feature is the flat state of its body: with
//                                                the flat pattern unsuppressed the body has it, its fixed face kept
//     <component name="block-1" file="block.xml" config="Default" offset="x y z" transform="12 numbers" suppressed="true" hidden="true"/>
//                                                assemblies: file relative to this one; transform as MathTransform.ArrayData
//   </part>
//   A STEP file (.step, .stp, written by SaveAs under such a name) holds this model in the DATA section of an ISO 10303-21 file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SolidWorks.StandIn
{
    internal static class ModelFile
    {
        internal static double[] Numbers(string s) => string.IsNullOrWhiteSpace(s) ? null :
            s.Split(new[] { ' ', ',', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
        static V3 P(XElement e, string name, V3 def = default(V3)) { var n = Numbers((string)e.Attribute(name)); return n == null ? def : V3.From(n); }
        static double D(XElement e, string name, double def = 0) { var a = (string)e.Attribute(name); return a == null ? def : double.Parse(a, CultureInfo.InvariantCulture); }
        static double Deg(XElement e, string name) => D(e, name) * Math.PI / 180;

        internal static DocImpl Load(AppImpl app, string path)
        {
            var text = File.ReadAllText(path);
            if (text.StartsWith("ISO-10303-21;", StringComparison.Ordinal))
            {
                int data = text.IndexOf("DATA;", StringComparison.Ordinal), end = text.LastIndexOf("ENDSEC;", StringComparison.Ordinal);
                if (data < 0 || end < data) throw new InvalidDataException(path + ": a STEP file without its DATA section");
                text = text.Substring(data + 5, end - data - 5);
            }
            var root = XDocument.Parse(text).Root;
            DocImpl doc = root.Name.LocalName == "part" ? new PartDocImpl(app, path)
                : root.Name.LocalName == "assembly" ? (DocImpl)new AssemblyDocImpl(app, path)
                : throw new InvalidDataException(path + ": the root of a model file is <part> or <assembly>");
            doc.Source = root;
            doc.FileVersion = (int)D(root, "version");
            var color = Numbers((string)root.Attribute("color"));
            if (color != null) Array.Copy(color, doc.Material, Math.Min(3, color.Length));
            doc.Configurations.AddRange(root.Elements("configuration").Select(c => new ConfigurationImpl { Name = (string)c.Attribute("name") }));
            if (doc.Configurations.Count == 0) doc.Configurations.Add(new ConfigurationImpl { Name = "Default" });
            doc.ActiveConfiguration = doc.Configurations[0];

            var builders = new Dictionary<string, Builder>();
            var part = doc as PartDocImpl;
            foreach (var b in root.Elements("body")) Body(part, builders, (string)b.Attribute("name"), b);
            var late = new List<Action>();   // references to faces, resolved once all geometry is built
            foreach (var f in root.Elements("feature")) doc.Features.Add(Feature(doc, null, f, builders, late));
            foreach (var a in late) a();
            if (part != null) JoinFlatStates(part, builders);
            if (doc is AssemblyDocImpl asm)
                foreach (var c in root.Elements("component")) asm.Components.Add(Component(app, asm, null, c, Path.GetDirectoryName(path)));
            return doc;
        }

        // A STEP file (.step, .stp) is a translator's work: the stand-in writes its own model into the DATA section of the
        // ISO 10303-21 envelope (header as SolidWorks writes it) and reads it back from there.
        internal static bool IsStep(string file) => new[] { ".step", ".stp" }.Contains(Path.GetExtension(file).ToLowerInvariant());
        internal static string Step(XElement model, string file) => string.Join(Environment.NewLine,
            "ISO-10303-21;", "HEADER;", "FILE_DESCRIPTION(('SolidWorks model'),'2;1');",
            "FILE_NAME('" + Path.GetFileName(file).Replace("'", "''") + "','" + DateTime.Now.ToString("s") + "',(''),(''),'','','');",
            "FILE_SCHEMA (('AUTOMOTIVE_DESIGN { 1 0 10303 214 1 1 1 1 }'));", "ENDSEC;", "DATA;", model.ToString(), "ENDSEC;", "END-ISO-10303-21;", "");

        // a flat pattern's geometry is the flat state of the body it names: the fixed face (FixedFace: a point on it)
        // becomes one face of both states
        static void JoinFlatStates(PartDocImpl part, Dictionary<string, Builder> builders)
        {
            foreach (var kv in builders.Where(k => k.Key.EndsWith("#flat")).ToList())
            {
                BodyImpl flat = kv.Value.Body, body = builders[kv.Key.Substring(0, kv.Key.Length - 5)].Body;
                var fp = flat.Faces.Select(f => f.Feature).FirstOrDefault(f => f?.Definition is FlatPatternDataImpl);
                var at = V3.From(Numbers(fp?.Definition is FlatPatternDataImpl d ? d.Values.TryGetValue("FixedFace", out var v) ? v : null : null));
                FaceImpl shared = body.Faces.FirstOrDefault(f => f.Plane != null && (f.Plane.Closest(at) - at).Length < 1e-7 && f.Contains(at)),
                    flatFace = flat.Faces.FirstOrDefault(f => f.Plane != null && (f.Plane.Closest(at) - at).Length < 1e-7 && f.Contains(at));
                var formed = body.Capture();
                if (shared != null && flatFace != null)
                {
                    foreach (var l in flatFace.Loops) l.Face = shared;
                    flat.Faces[flat.Faces.IndexOf(flatFace)] = shared;
                    fp.Faces.Remove(flatFace);
                }
                var flatState = flat.Capture();
                if (shared != null && flatFace != null) { flatState.Loops.Remove(shared); flatState.Loops[shared] = flatFace.Loops.ToList(); }
                foreach (var f in flatState.Faces.Where(f => f != shared)) f.Body = body;
                foreach (var e in flatState.Edges) e.Body = body;
                foreach (var x in flatState.Vertices) x.Body = body;
                body.Formed = formed; body.Flat = flatState; body.FlatBy = fp;
                part.Bodies.Remove(flat);
                body.Regenerate(part.ActiveConfiguration?.Name);
            }
        }

        static Builder Body(PartDocImpl part, Dictionary<string, Builder> builders, string name, XElement decl = null)
        {
            name = name ?? "Body1";
            if (part == null) throw new InvalidDataException("geometry belongs in a <part>");
            if (!builders.TryGetValue(name, out var b))
            {
                var body = new BodyImpl { Doc = part, Name = name, Type = (bool?)decl?.Attribute("sheet") == true ? 1 : 0, Hidden = (bool?)decl?.Attribute("hidden") == true };
                part.Bodies.Add(body);
                builders[name] = b = new Builder(body, null);
            }
            return b;
        }

        static FeatureImpl Feature(DocImpl doc, FeatureImpl owner, XElement e, Dictionary<string, Builder> builders, List<Action> late)
        {
            var sk = e.Element("sketch");
            var f = sk != null ? new SketchImpl(doc, (string)e.Attribute("name"), (string)e.Attribute("type") ?? "") : new FeatureImpl(doc, (string)e.Attribute("name"), (string)e.Attribute("type") ?? "");
            f.Owner = owner; f.Source = e;
            f.OldTypeName = (string)e.Attribute("typeName");
            var sup = (string)e.Attribute("suppressed");
            if (sup != null) foreach (var c in sup.Split(',').Select(s => s.Trim())) if (c.ToLower() != "false") f.SuppressedIn.Add(c.ToLower() == "true" ? "*" : c);
            f.RolledBack = (bool?)e.Attribute("rolledBack") == true;
            f.ErrorCode = (int?)e.Attribute("error") ?? 0;
            f.Warning = (bool?)e.Attribute("warning") == true;
            f.ParentNames.AddRange(((string)e.Attribute("parents") ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
            f.Definition = Data(f, e.Element("data"));

            if (sk != null)
            {
                var s = f.Sketch; s.Is3DSketch = (bool?)sk.Attribute("threeD") == true; s.Slots = (int?)sk.Attribute("slots") ?? 0;
                V3 n = P(sk, "normal", new V3(0, 0, 1)).Unit(), x = P(sk, "xDir", n.AnyPerpendicular()).Unit();
                s.ToModel = new Xf(x, n.Cross(x), n, P(sk, "origin"));
                foreach (var pe in sk.Elements("point"))
                {
                    var p = new SketchPointImpl(s, new V3(D(pe, "x"), D(pe, "y"), D(pe, "z"))); s.Points.Add(p);
                    if (pe.Attribute("on") != null)
                    {
                        var at = P(pe, "on");
                        late.Add(() => { var face = doc.FaceAt(at); if (face != null) s.Relations.Add(new SketchRelationImpl { Type = 9, Entities = { p, face } }); });
                    }
                }
                foreach (var le in sk.Elements("line"))
                {
                    var a = new SketchPointImpl(s, new V3(D(le, "x1"), D(le, "y1"), D(le, "z1"))); var b = new SketchPointImpl(s, new V3(D(le, "x2"), D(le, "y2"), D(le, "z2")));
                    s.Points.Add(a); s.Points.Add(b); s.Lines.Add(new SketchLineImpl(s, a, b));
                }
                if (sk.Attribute("on") != null) { var at = P(sk, "on"); late.Add(() => s.Reference = doc.FaceAt(at)); }
            }

            foreach (var g in e.Elements().Where(x => new[] { "box", "plate", "hole", "boss", "bend", "rod", "fillet" }.Contains(x.Name.LocalName)))
            {
                var b = Body(doc as PartDocImpl, builders, ((string)g.Attribute("body") ?? "Body1") + (f.Definition is FlatPatternDataImpl ? "#flat" : ""));
                b.Feature = f; f.Body = f.Body ?? b.Body;
                switch (g.Name.LocalName)
                {
                    case "box": case "plate": b.Box(P(g, "min"), P(g, "size")); break;
                    case "hole": b.Hole(P(g, "center"), P(g, "axis"), D(g, "radius"), D(g, "depth"), D(g, "csink"), Deg(g, "angle")); break;
                    case "rod": b.Rod(P(g, "center"), P(g, "axis"), D(g, "radius"), D(g, "height")); break;
                    case "fillet": b.Fillet(P(g, "at"), D(g, "radius")); break;
                    case "boss": b.Boss(P(g, "center"), P(g, "axis"), D(g, "radius"), D(g, "height")); break;
                    case "bend": b.Bend(P(g, "center"), P(g, "axis"), P(g, "start"), D(g, "radius"), D(g, "thickness"), Deg(g, "angle"), D(g, "width")); break;
                }
                b.Feature = null;
            }
            foreach (var s in e.Elements("feature")) f.Subs.Add(Feature(doc, f, s, builders, late));
            return f;
        }

        static object Data(FeatureImpl f, XElement d)
        {
            DataBag bag;
            switch (f.TypeName.ToLowerInvariant())
            {
                case "macrofeature": bag = new MacroFeatureDataImpl(); break;
                case "mirrorpattern": bag = new MirrorPatternDataImpl(); break;
                case "holewzd": bag = new WizardHoleDataImpl(); break;
                case "sheetmetal": bag = new SheetMetalDataImpl(); break;
                case "onebend": case "sketchbend": bag = new OneBendDataImpl(); break;
                case "flatpattern": bag = new FlatPatternDataImpl(); break;
                case "hem": bag = new HemDataImpl(); break;
                case "jog": bag = new JogDataImpl(); break;
                default: return null;
            }
            bag.Feature = f;
            if (d != null) foreach (var a in d.Attributes()) bag.Values[a.Name.LocalName] = a.Value;
            if (bag is MacroFeatureDataImpl m && d != null)
                m.Parameters.AddRange(d.Elements("param").Select(p => new KeyValuePair<string, string>((string)p.Attribute("name"), (string)p.Attribute("value"))));
            return bag;
        }

        static ComponentImpl Component(AppImpl app, AssemblyDocImpl asm, ComponentImpl parent, XElement e, string dir)
        {
            var file = (string)e.Attribute("file");
            var path = file == null ? null : Path.GetFullPath(Path.Combine(dir, file));
            var c = new ComponentImpl { Owner = asm, Parent = parent, File = path, Source = e, Name2 = (string)e.Attribute("name") ?? Path.GetFileNameWithoutExtension(file) + "-1" };
            c.Suppressed = (bool?)e.Attribute("suppressed") == true;
            c.HiddenFlag = (bool?)e.Attribute("hidden") == true;
            var t = Numbers((string)e.Attribute("transform"));
            c.Local = t != null ? Xf.FromArray(t) : new Xf(new V3(1, 0, 0), new V3(0, 1, 0), new V3(0, 0, 1), P(e, "offset"));
            if (path != null && !string.Equals(path, asm.Path, StringComparison.OrdinalIgnoreCase))
            {
                c.Doc = app.Load(path, false, out var error);
                if (c.Doc == null) c.Suppressed = true;   // a component whose file is missing opens suppressed
            }
            c.ReferencedConfiguration = (string)e.Attribute("config") ?? c.Doc?.ActiveConfiguration?.Name;
            // the components of a sub-assembly, under this one
            if (c.Doc is AssemblyDocImpl sub)
                foreach (var sc in sub.Components) c.Children.Add(Copy(asm, c, sc));
            return c;
        }
        static ComponentImpl Copy(AssemblyDocImpl asm, ComponentImpl parent, ComponentImpl src)
        {
            var c = new ComponentImpl { Owner = asm, Parent = parent, File = src.File, Doc = src.Doc, Local = src.Local, Suppressed = src.Suppressed,
                HiddenFlag = src.HiddenFlag, Name2 = parent.Name2 + "/" + src.Name2, ReferencedConfiguration = src.ReferencedConfiguration };
            foreach (var sc in src.Children) c.Children.Add(Copy(asm, c, sc));
            return c;
        }
    }
}
