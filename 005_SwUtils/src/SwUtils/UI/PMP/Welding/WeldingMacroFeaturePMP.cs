/*
 * A property page where the user picks edges and sketch segments to weld. The constructor builds
 * the page with one group holding a multi-entity selection box. On OK, AfterClose turns the
 * document's current selection into a "&"-separated string of persistent IDs. It then inserts a
 * new welding macro feature, or modifies mEditMacroFeature when one was given to Show. The
 * selection is cleared after every close.
 */
namespace SwUtils.UI.PMP
{
    using SolidWorks.Interop.sldworks;
    using SolidWorks.Interop.swconst;
    using SwUtils.MacroFeature;
    using System;
    using System.Collections.Generic;
    using global::Utils;

    public class WeldingMacroFeaturePMP
    {
        /// <summary>
        /// Define ids for all controls in the property manager
        /// </summary>
        #region "Property Manager Page Controls Ids"
        public enum IDs
        {
            // Group id, control Id and their callback enums
            Main_grID,
            /// <summary>
            /// The enum values follow declaration order, so the group is 0 and the selection box is
            /// 1; they are the control IDs passed to AddGroupBox and AddControl.
            /// </summary>
            View_selBoxID,
            MessageBox_grID,
        }

        #endregion

        #region "private variables"
        private SolidWorks.Interop.sldworks.IPropertyManagerPage2 mPropertyPage;

        private WeldingMacroFeaturePMPHandler mHandler;
        /// <summary>
        /// Null means OK creates a new feature; otherwise OK modifies this one.
        /// </summary>
        IFeature mEditMacroFeature;
        private SolidWorks.Interop.sldworks.IPropertyManagerPageGroup
            mMain_gr;
        private SolidWorks.Interop.sldworks.IPropertyManagerPageSelectionbox
            mView_selBox;

        private SldWorks mSwApp;

        #endregion

        #region "Constructor & Destructor"
        /// <summary>
        /// Constructor: Creates a PropertyManagerPage after 
        /// checking the input parameter.
        /// </summary>
        /// <param name="swApp"></param>
        public WeldingMacroFeaturePMP(SldWorks swApp)
        {
            mSwApp = swApp;
            CreatePropertyManagerPage();
        }
        public void Show(IFeature macroFeature, bool clearSelection)
        {
            if (clearSelection)
                mSwApp.IActiveDoc2.ClearSelection();
            mEditMacroFeature = macroFeature;

            mPropertyPage.Show();
        }

        /// <summary>
        /// Only records the edited feature and shows the page; unlike the other overload it never
        /// clears the selection.
        /// </summary>
        public void Show(List<object> selection, IFeature macroFeature)
        {
            mEditMacroFeature = macroFeature;

            mPropertyPage.Show();
        }

        public void AfterClose(int /*swPropertyManagerPageCloseReasons_e*/ reason)
        {
            try
            {
                // Cancel and every other close reason skip insert and modify but still reach the
                // ClearSelection below.
                if (reason == (int)swPropertyManagerPageCloseReasons_e.swPropertyManagerPageClose_Okay)
                    if (this.mEditMacroFeature == null)
                        MacroFeatureMgr.InsertWeldingMacroFeature(mSwApp, this.GetSelectedIds());
                    else
                        MacroFeatureMgr.ModifyWeldingMacroFeature(mSwApp, this.GetSelectedIds(), this.mEditMacroFeature);
                mSwApp.IActiveDoc2.ClearSelection();
            }
            catch(Exception ex)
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

            mHandler = new WeldingMacroFeaturePMPHandler(this);
            // mHandler is kept in a field, which holds a reference to the handler for as long as
            // this page object exists.
            mPropertyPage = mSwApp.CreatePropertyManagerPage("Welding", options, mHandler, ref errors)
                as IPropertyManagerPage2;

            // Controls are added only when a page came back with an Okay status; failures while
            // adding them are logged, not shown.
            if (mPropertyPage != null)
                if (errors == (int)swPropertyManagerPageStatus_e.swPropertyManagerPage_Okay)
                {
                    try
                    {
                        AddControls();
                    }
                    catch (Exception e)
                    {
                        Log.Trace(e);
                    }
                }
        }

        /// <summary>
        /// The function adds controls to Property manager page
        /// </summary>
        protected void AddControls()
        {
            short controlType = -1;
            short align = -1;
            int options = -1;
            // Add the groupbox
            mPropertyPage.SetMessage3("Select edges on which to perform welding", (int)swPropertyManagerPageMessageVisibility_e.swMessageBoxVisible,
                (int)swPropertyManagerPageMessageExpanded_e.swMessageBoxExpand, "Caption");
            // The same options variable is reused, first for group box flags and then for control
            // flags.
            options = (int)(swAddGroupBoxOptions_e.swGroupBoxOptions_Visible | swAddGroupBoxOptions_e.swGroupBoxOptions_Expanded);
            mMain_gr = mPropertyPage.AddGroupBox((int)IDs.Main_grID, "Edges:", options) as
                IPropertyManagerPageGroup;
            // Add the page controls
            controlType = (int)swPropertyManagerPageControlType_e.swControlType_Selectionbox;
            align = (int)swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge;
            options = (int)(swAddControlOptions_e.swControlOptions_Visible | swAddControlOptions_e.swControlOptions_Enabled);
            // Add the selectionbox
            mView_selBox = mMain_gr.AddControl((int)IDs.View_selBoxID, controlType, "Selection", align, options, "") as
                IPropertyManagerPageSelectionbox;


            // Allows several entities in the box, and lets an entity also count in other selection
            // boxes.
            mView_selBox.SingleEntityOnly = false;
            mView_selBox.AllowSelectInMultipleBoxes = true;
            mView_selBox.Style = (int)swPropertyManagerPageSelectionboxStyle_e.swSelectionboxStyle_Default;
            // Set filters so that only edges and sketch segments can be selected in the selection box
            if (mView_selBox != null)
            {
                // Only model edges, sketch segments and external sketch segments can be picked in
                // the box.
                int[] Filter = new int[] { (int)swSelectType_e.swSelEDGES, (int)swSelectType_e.swSelSKETCHSEGS, (int)swSelectType_e.swSelEXTSKETCHSEGS };
                mView_selBox.Height = 33;
                mView_selBox.SetSelectionFilters(Filter);
            }
        }

        /// <summary>
        /// Reads the whole document selection, not only the selection box. Selection indices are
        /// 1-based, so the loop runs from 1 through selCount. Every non-null item appends "&amp;",
        /// even when it is neither an edge nor a segment and adds no ID. Two edges give
        /// "idA&amp;idB&amp;", and an empty selection gives "".
        /// </summary>
        protected string GetSelectedIds()
        {
            string resultSelectionIDs = "";
            const int ALL_SELECTIONS = -1;
            var selMgr = mSwApp.IActiveDoc2.ISelectionManager;
            int selCount = selMgr.GetSelectedObjectCount2(ALL_SELECTIONS);
            for (int i = 1; i < selCount + 1; i++)
            {
                object selEntity = selMgr.GetSelectedObject6(i, ALL_SELECTIONS);
                if (selEntity != null)
                {
                    if (selEntity is IEdge)
                    {
                        IEdge edge = selEntity as IEdge;
                        // The persistent reference is used so the entity can be found again after
                        // the model rebuilds.
                        resultSelectionIDs += Utils.PersistantIdToString(mSwApp.IActiveDoc2.Extension.GetPersistReference3(edge) as byte[]);
                    }
                    else if (selEntity is ISketchSegment)
                    {
                        var segment = selEntity as ISketchSegment;
                        resultSelectionIDs += Utils.PersistantIdToString(mSwApp.IActiveDoc2.Extension.GetPersistReference3(segment) as byte[]);
                    }
                    resultSelectionIDs += "&";
                }
            }
            return resultSelectionIDs;
        }

        #endregion
    }
}
