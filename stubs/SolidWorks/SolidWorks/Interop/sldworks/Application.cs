// Stand-in for SolidWorks.Interop.sldworks (the SolidWorks API): the application, its frame, windows and views.
// As in the real interop, each coclass name is an interface over its I-interface; SolidWorks.StandIn implements them.
namespace SolidWorks.Interop.sldworks
{
    public interface ISldWorks
    {
        ModelDoc2 IActiveDoc2 { get; }
        ModelDoc IActiveDoc { get; }
        object ActiveDoc { get; }
        object GetDocuments();
        ModelDoc2 IGetFirstDocument2();
        ModelDoc2 OpenDoc6(string FileName, int Type, int Options, string Configuration, ref int Errors, ref int Warnings);
        ModelDoc2 LoadFile4(string FileName, string ArgString, object ImportData, ref int Errors);
        void CloseDoc(string Name);
        ModelDoc2 IActivateDoc3(string Name, bool UseUserPreferences, ref int Errors);
        object ActivateDoc2(string Name, bool Silent, ref int Errors);
        Modeler IGetModeler();
        MathUtility IGetMathUtility();
        Frame IFrameObject();
        string RevisionNumber();
        object CreatePropertyManagerPage(string Title, int Options, object Handler, ref int Errors);
        int SendMsgToUser2(string Message, int Icon, int Buttons);
        bool RunCommand(int CommandID, string NewTitle);
        object GetPreviewBitmap(string FilePathName, string ConfigName);
    }
    public interface SldWorks : ISldWorks { }

    public interface IFrame
    {
        long GetHWndx64();
        object ModelWindows { get; }
        void ShowModelWindow(ModelWindow ModelWindow);
    }
    public interface Frame : IFrame { }

    public interface IModelWindow
    {
        ModelDoc2 ModelDoc { get; }
    }
    public interface ModelWindow : IModelWindow { }

    public delegate int DModelViewEvents_BufferSwapNotifyEventHandler();
    public interface IModelView
    {
        int DisplayMode { get; set; }
        bool EnableGraphicsUpdate { get; set; }
        void GraphicsRedraw(object RectSafeArray);
        Mouse GetMouse();
        /// <summary>
        /// Unlike the SolidWorks interop, where BufferSwapNotify belongs to DModelViewEvents_Event
        /// and only the ModelView coclass interface joins it to IModelView, this stub declares the
        /// event on IModelView itself.
        /// </summary>
        event DModelViewEvents_BufferSwapNotifyEventHandler BufferSwapNotify;
    }
    public interface ModelView : IModelView { }

    public delegate int DMouseEvents_MouseLBtnUpNotifyEventHandler(int X, int Y, int WParam);
    public interface IMouse
    {
        /// <summary>
        /// This stub declares the event on IMouse; the interop puts it on DMouseEvents_Event, which
        /// is joined to IMouse only in Mouse.
        /// </summary>
        event DMouseEvents_MouseLBtnUpNotifyEventHandler MouseLBtnUpNotify;
    }
    public interface Mouse : IMouse { }

    public interface IConfiguration
    {
        string Name { get; set; }
    }
    public interface Configuration : IConfiguration { }
}
