using System.Collections.Generic;
using System.Windows.Media.Media3D;
using SolidWorks.Interop.sldworks;

namespace SwUtils.UI
{
    partial class SpotWeldPreview
    {
        /// <summary>
        /// Starts previewing the spot welds of the active sketch in the active view:
        /// each left click recalculates the preview, each buffer swap draws it.
        /// </summary>
        public SpotWeldPreview(ISldWorks swApp)
        {
            mSwApp = swApp;
            // The view is fixed here, at construction. Later redraws of the document go through
            // whichever document is active at that time.
            mView = mSwApp.IActiveDoc2.ActiveView as ModelView;
            mViewMouse = mView.GetMouse();
            mPreview = new Dictionary<long, Point3D[]>();

            mViewMouse.MouseLBtnUpNotify += mViewMouse_MouseLBtnUpNotify;
            mView.BufferSwapNotify += mView_BufferSwapNotify;
        }

        /// <summary>
        /// Stops previewing and redraws the view without the preview.
        /// </summary>
        public void Dispose()
        {
            // The handlers are detached before the redraw, so the final redraw draws no preview.
            mViewMouse.MouseLBtnUpNotify -= mViewMouse_MouseLBtnUpNotify;
            mView.BufferSwapNotify -= mView_BufferSwapNotify;

            mSwApp.IActiveDoc2.GraphicsRedraw2();
            mView.GraphicsRedraw(new int[] { });
        }
    }
}
