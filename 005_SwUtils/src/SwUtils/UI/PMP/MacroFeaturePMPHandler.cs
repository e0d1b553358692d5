namespace SwUtils.UI.PMP
{
    using SolidWorks.Interop.swpublished;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Receives the calls SolidWorks makes to a macro feature's PropertyManager page and hands the close to the page.
    /// </summary>
    [ComVisible(true)]
    public class MacroFeaturePMPHandler : IPropertyManagerPage2Handler9
    {
        /// <summary>
        /// Given by the subclass from its page's AfterClose; it receives the reason stored by
        /// OnClose.
        /// </summary>
        private readonly Action<int> mAfterClose;
        private int mCloseReason;

        protected MacroFeaturePMPHandler(Action<int> afterClose)
        {
            mAfterClose = afterClose;
        }

        public void AfterActivation()
        {
        }

        // SolidWorks allows no work while the page is closing: keep the reason for AfterClose
        public void OnClose(int Reason)
        {
            mCloseReason = Reason;
        }

        /// <summary>
        /// Work may start only here. mCloseReason is still 0 if OnClose never ran.
        /// </summary>
        public void AfterClose()
        {
            mAfterClose(mCloseReason);
        }
    }
}
