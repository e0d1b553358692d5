// Stand-in for SolidWorks (the host application): its open documents and the active one, opening model files,
// the frame with a window per visible document, and the host's side of PropertyManager pages and macro features.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swpublished;

namespace SolidWorks.StandIn
{
    internal sealed class AppImpl : SldWorks
    {
        internal readonly List<DocImpl> Docs = new List<DocImpl>();
        internal DocImpl Active;
        internal readonly string Revision;
        internal readonly List<string> Messages = new List<string>();
        internal PageImpl OpenPage;
        internal AppImpl(string revision) { Revision = revision; }

        internal DocImpl ActiveDocImpl => Active;
        public ModelDoc2 IActiveDoc2 => Active;
        public ModelDoc IActiveDoc => Active;
        public object ActiveDoc => Active;
        public object GetDocuments() => Docs.Cast<object>().ToArray();
        public ModelDoc2 IGetFirstDocument2() => Docs.FirstOrDefault();

        internal DocImpl Find(string name) => string.IsNullOrEmpty(name) ? null :
            Docs.FirstOrDefault(d => string.Equals(d.Path, name, StringComparison.OrdinalIgnoreCase) || string.Equals(d.Path, Full(name), StringComparison.OrdinalIgnoreCase))
            ?? Docs.FirstOrDefault(d => string.Equals(d.GetTitle(), name, StringComparison.OrdinalIgnoreCase));
        static string Full(string p) { try { return System.IO.Path.GetFullPath(p); } catch (Exception) { return p; } }

        // a document of the model file (loaded once; referenced files of an assembly load hidden)
        internal DocImpl Load(string file, bool visible, out int error)
        {
            error = 0;
            var doc = Find(file);
            if (doc == null)
            {
                if (!File.Exists(file)) { error = 2; return null; }   // swFileNotFoundError
                try { doc = ModelFile.Load(this, Full(file)); }
                catch (Exception e) when (e is System.Xml.XmlException || e is FormatException || e is InvalidDataException) { error = 1; return null; } // swGenericError
                Docs.Add(doc);
            }
            if (visible) { doc.Visible = true; Active = doc; }
            return doc;
        }

        public ModelDoc2 OpenDoc6(string FileName, int Type, int Options, string Configuration, ref int Errors, ref int Warnings)
        {
            var doc = Load(FileName, true, out Errors);
            if (doc != null && !string.IsNullOrEmpty(Configuration)) doc.ShowConfiguration2(Configuration);
            return doc;
        }
        /// <summary>
        /// ArgString and ImportData are ignored and the file is read as a model file. SolidWorks
        /// uses them to control how a foreign file is imported.
        /// </summary>
        public ModelDoc2 LoadFile4(string FileName, string ArgString, object ImportData, ref int Errors) => Load(FileName, true, out Errors);

        // a document still used by an open assembly stays loaded, hidden
        public void CloseDoc(string Name)
        {
            var doc = Find(Name); if (doc == null) return;
            if (Docs.OfType<AssemblyDocImpl>().Any(a => a != doc && a.AllComponents().Any(c => c.Doc == doc))) doc.Visible = false;
            else Docs.Remove(doc);
            if (Active == doc) Active = Docs.LastOrDefault(d => d.Visible);
        }
        public ModelDoc2 IActivateDoc3(string Name, bool UseUserPreferences, ref int Errors)
        {
            var doc = Find(Name);
            if (doc == null) { Errors = 1; return null; }   // swGenericActivateError
            Errors = 0; doc.Visible = true; Active = doc;
            return doc;
        }
        public object ActivateDoc2(string Name, bool Silent, ref int Errors) => IActivateDoc3(Name, false, ref Errors);

        public Modeler IGetModeler() => new ModelerImpl(this);
        public MathUtility IGetMathUtility() => new MathUtilityImpl();
        public Frame IFrameObject() => new FrameImpl(this);
        public string RevisionNumber() => Revision;
        // shown to no one: kept for the stand-in's caller (Host.Messages); no button was pressed
        public int SendMsgToUser2(string Message, int Icon, int Buttons) { Messages.Add(Message); return 0; }
        // a command of the user interface; the stand-in has no screen to capture or menu to run
        public bool RunCommand(int CommandID, string NewTitle) => false;
        // the preview picture (an OLE IPictureDisp) SolidWorks saves in its document files; a model file holds none
        public object GetPreviewBitmap(string FilePathName, string ConfigName) => null;

        public object CreatePropertyManagerPage(string Title, int Options, object Handler, ref int Errors)
        {
            Errors = 0;   // swPropertyManagerPage_Okay
            return new PageImpl(this, Title, Options, Handler);
        }

        // the class registered under a macro feature's ProgId, from the assemblies loaded
        internal ISwComFeature MacroClass(string progId)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    var attr = t.GetCustomAttributes(typeof(System.Runtime.InteropServices.ProgIdAttribute), false)
                        .Cast<System.Runtime.InteropServices.ProgIdAttribute>().FirstOrDefault();
                    if (attr != null && attr.Value == progId && typeof(ISwComFeature).IsAssignableFrom(t)) return (ISwComFeature)Activator.CreateInstance(t);
                }
            }
            return null;
        }
    }

    internal sealed class FrameImpl : Frame
    {
        readonly AppImpl app;
        internal FrameImpl(AppImpl a) { app = a; }
        // the stand-in draws no window
        public long GetHWndx64() => 0;
        public object ModelWindows => app.Docs.Where(d => d.Visible).Select(d => (object)d.Window).ToArray();
        public void ShowModelWindow(ModelWindow ModelWindow) { var d = (DocImpl)ModelWindow.ModelDoc; d.Visible = true; app.Active = d; }
    }

    internal sealed class ModelWindowImpl : ModelWindow
    {
        internal DocImpl Doc;
        public ModelDoc2 ModelDoc => Doc;
    }

    internal sealed class ModelViewImpl : ModelView
    {
        internal readonly MouseImpl Mouse = new MouseImpl();
        internal Xf Orientation = Xf.Identity;
        public int DisplayMode { get; set; } = 5;
        public bool EnableGraphicsUpdate { get; set; } = true;
        /// <summary>
        /// Redraws nothing, and RectSafeArray is ignored. SolidWorks repaints the graphics area, or
        /// the given rectangle of it.
        /// </summary>
        public void GraphicsRedraw(object RectSafeArray) { }
        public Mouse GetMouse() => Mouse;
        // kept, never called: the stand-in draws no frames
        DModelViewEvents_BufferSwapNotifyEventHandler bufferSwap;
        public event DModelViewEvents_BufferSwapNotifyEventHandler BufferSwapNotify { add => bufferSwap += value; remove => bufferSwap -= value; }
        internal void Rotate(V3 axis) => Orientation = Orientation.Then(Xf.RotateAxis(new V3(), axis, Math.PI / 2));
    }

    internal sealed class MouseImpl : Mouse
    {
        public event DMouseEvents_MouseLBtnUpNotifyEventHandler MouseLBtnUpNotify;
        internal void Click(int x, int y) => MouseLBtnUpNotify?.Invoke(x, y, 0);
    }

    internal sealed class ConfigurationImpl : Configuration
    {
        public string Name { get; set; }
    }

    // A PropertyManager page: shown, it tells its handler; closed (OK or Cancel, as the stand-in's caller says), it tells it again.
    internal sealed class PageImpl : IPropertyManagerPage2
    {
        readonly AppImpl app; internal readonly string Title; internal readonly int Options; internal readonly object Handler;
        internal readonly List<object> Controls = new List<object>();
        internal string Message; internal bool Shown;
        internal PageImpl(AppImpl a, string title, int options, object handler) { app = a; Title = title; Options = options; Handler = handler; }
        public int Show()
        {
            Shown = true; app.OpenPage = this;
            (Handler as IPropertyManagerPage2Handler9)?.AfterActivation();
            return 0;
        }
        internal void Close(bool okay)
        {
            if (!Shown) return;
            Shown = false; if (app.OpenPage == this) app.OpenPage = null;
            var h = Handler as IPropertyManagerPage2Handler9;
            h?.OnClose(okay ? 1 : 2);   // swPropertyManagerPageClose_Okay, _Cancel
            h?.AfterClose();
        }
        /// <summary>
        /// Only the message text is kept. Visibility, Expanded and Caption, which SolidWorks uses
        /// to show the message box, are ignored.
        /// </summary>
        public bool SetMessage3(string Message, int Visibility, int Expanded, string Caption) { this.Message = Message; return true; }
        public object AddGroupBox(int Id, string Caption, int Options) { var g = new PageGroupImpl(this) { Id = Id, Caption = Caption }; Controls.Add(g); return g; }
    }

    internal sealed class PageGroupImpl : IPropertyManagerPageGroup
    {
        readonly PageImpl page; internal int Id; internal string Caption;
        internal PageGroupImpl(PageImpl p) { page = p; }
        /// <summary>
        /// Any ControlType other than a selection box gives null here and adds nothing to the page.
        /// SolidWorks creates a control of each kind it defines.
        /// </summary>
        public object AddControl(int Id, short ControlType, string Caption, short LeftAlign, int Options, string Tip)
        {
            // swControlType_Selectionbox is the only control kind asked for
            object c = ControlType == 9 ? new SelectionboxImpl { Id = Id, Caption = Caption } : null;
            if (c != null) page.Controls.Add(c);
            return c;
        }
    }

    internal sealed class SelectionboxImpl : IPropertyManagerPageSelectionbox
    {
        internal int Id; internal string Caption; internal int[] Filters;
        public bool SingleEntityOnly { get; set; }
        public bool AllowSelectInMultipleBoxes { get; set; }
        public int Style { get; set; }
        public short Height { get; set; }
        public bool SetSelectionFilters(object Filters) { this.Filters = Filters as int[]; return this.Filters != null; }
    }
}
