namespace SwUtils.UI.PMP
{
    using SolidWorks.Interop.swpublished;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Receives the calls SolidWorks makes to the welding PropertyManager page.
    /// </summary>
    [ComVisible(true)]
    public class WeldingMacroFeaturePMPHandler : IPropertyManagerPage2Handler9
    {
        private WeldingMacroFeaturePMP mPage;
        private int mCloseReason;

        public WeldingMacroFeaturePMPHandler(WeldingMacroFeaturePMP page)
        {
            mPage = page;
        }

        public void AfterActivation()
        {
        }

        // SolidWorks allows no work while the page is closing: keep the reason for AfterClose
        public void OnClose(int Reason)
        {
            mCloseReason = Reason;
        }

        public void AfterClose()
        {
            mPage.AfterClose(mCloseReason);
        }
    }
}
