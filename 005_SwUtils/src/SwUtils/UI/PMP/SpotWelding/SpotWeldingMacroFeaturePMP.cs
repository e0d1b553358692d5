/*
 * A property page for spot welds placed as points in a sketch. Show opens a sketch if none is
 * active, hooks left mouse-button-up on the active view, starts a SpotWeldPreview and shows the
 * page. Show must run before AfterClose, which uses the mouse and preview it creates. AfterClose
 * reopens the page on the next click when another command closed it. Otherwise it unhooks the
 * mouse, disposes the preview, leaves the sketch and, on OK, inserts or modifies the macro feature
 * from the sketch's name.
 */
namespace SwUtils.UI.PMP
{
    using SolidWorks.Interop.sldworks;
    using SolidWorks.Interop.swconst;
    using SwUtils.MacroFeature;
    using System;
    using global::Utils;

    public class SpotWeldingMacroFeaturePMP
    {
        #region "private variables"
        private SolidWorks.Interop.sldworks.IPropertyManagerPage2 mPropertyPage;

        private SpotWeldingMacroFeaturePMPHandler mHandler;
        /// <summary>
        /// Set by AfterClose when the page closed for a reason other than OK, Cancel, Escape or
        /// parent close; the next left click reopens the page and clears it.
        /// </summary>
        private bool mAutoShowPM;
        private Mouse mMouse;
        /// <summary>
        /// Null means a new feature is created on OK; otherwise this feature is modified.
        /// </summary>
        IFeature mEditMacroFeature;
        private SpotWeldPreview mPreview;

        private SldWorks mSwApp;

        #endregion

        #region "Constructor & Destructor"
        /// <summary>
        /// Constructor: Creates a PropertyManagerPage after 
        /// checking the input parameter.
        /// </summary>
        /// <param name="swApp"></param>
        public SpotWeldingMacroFeaturePMP(SldWorks swApp)
        {
            mSwApp = swApp;
            CreatePropertyManagerPage();
        }

        public void Show(IFeature macroFeature)
        {
            mEditMacroFeature = macroFeature;
            var doc = mSwApp.IActiveDoc2;
            // Ensures there is a sketch to take the weld points, whether creating or editing.
            if (doc.SketchManager.ActiveSketch == null)
                doc.InsertSketch2(true);

            mMouse = (doc.ActiveView as ModelView).GetMouse();
            mMouse.MouseLBtnUpNotify += _Mouse_MouseLBtnUpNotify;
            mPreview = new SpotWeldPreview(mSwApp);

            mPropertyPage.Show();
        }

        public void AfterClose(int /*swPropertyManagerPageCloseReasons_e*/ reason)
        {
            // Closed by another command (e.g. a sketch tool): show the page again on the next click
            mAutoShowPM = reason != (int)swPropertyManagerPageCloseReasons_e.swPropertyManagerPageClose_Okay &&
                reason != (int)swPropertyManagerPageCloseReasons_e.swPropertyManagerPageClose_Cancel &&
                reason != (int)swPropertyManagerPageCloseReasons_e.swPropertyManagerPageClose_UserEscape &&
                reason != (int)swPropertyManagerPageCloseReasons_e.swPropertyManagerPageClose_ParentClosed;
            // Returning here keeps the mouse hook and preview alive so the click handler can
            // reopen the page.
            if (mAutoShowPM)
                return;

            try
            {
                mMouse.MouseLBtnUpNotify -= _Mouse_MouseLBtnUpNotify;
                mPreview.Dispose();

                var doc = mSwApp.IActiveDoc2;
                // The sketch is read before InsertSketch2 closes it, because its name is what the
                // macro feature stores.
                var sketch = doc.SketchManager.ActiveSketch as IFeature;
                if (sketch != null)
                    doc.InsertSketch2(true);

                // Nothing is inserted when no sketch was open at close, even on OK.
                if (reason == (int)swPropertyManagerPageCloseReasons_e.swPropertyManagerPageClose_Okay && sketch != null)
                    if (this.mEditMacroFeature == null)
                        MacroFeatureMgr.InsertSpotWeldingMacroFeature(mSwApp, sketch.Name, "SKETCH");
                    else
                        MacroFeatureMgr.ModifySpotWeldingMacroFeature(mSwApp, sketch.Name, "SKETCH", this.mEditMacroFeature);
                doc.ClearSelection();
            }
            catch (Exception ex)
            { Log.Trace(ex); }
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// function to create a new Property Manager Page
        /// </summary>
        protected void CreatePropertyManagerPage()
        {
            int errors = -1;
            int options = (int)(swPropertyManagerPageOptions_e.swPropertyManagerOptions_OkayButton |
                swPropertyManagerPageOptions_e.swPropertyManagerOptions_CancelButton |
                swPropertyManagerPageOptions_e.swPropertyManagerOptions_LockedPage);

            mHandler = new SpotWeldingMacroFeaturePMPHandler(this);
            // The handler receives this instance so page events can be routed back here.
            mPropertyPage = mSwApp.CreatePropertyManagerPage("Spot Welding", options, mHandler, ref errors)
                as IPropertyManagerPage2;

            // Controls are added only when creation returned a page and an Okay status; an
            // exception from AddControls is shown to the user as a message box.
            if (mPropertyPage != null)
                if (errors == (int)swPropertyManagerPageStatus_e.swPropertyManagerPage_Okay)
                {
                    try
                    {
                        AddControls();
                    }
                    catch (System.Exception e)
                    {
                        mSwApp.SendMsgToUser2(e.Message, 
                            0,
                            0);
                    }
                }
        }

        /// <summary>
        /// The function adds controls to Property manager page
        /// </summary>
        protected void AddControls()
        {
            mPropertyPage.SetMessage3("Create points on which to perform welding", (int)swPropertyManagerPageMessageVisibility_e.swMessageBoxVisible,
                (int)swPropertyManagerPageMessageExpanded_e.swMessageBoxExpand, "Caption");
        }
        #endregion

        /// <summary>
        /// Runs on every left button release in the view while hooked, but acts only after a
        /// non-final close.
        /// </summary>
        private int _Mouse_MouseLBtnUpNotify(int X, int Y, int WParam)
        {
            if (mAutoShowPM)
            {
                mAutoShowPM = false;
                mPropertyPage.Show();
            }
            return 0;
        }
    }


}
