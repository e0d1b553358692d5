namespace SwUtils.UI.PMP
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Receives the calls SolidWorks makes to the welding PropertyManager page.
    /// </summary>
    [ComVisible(true)]
    public class WeldingMacroFeaturePMPHandler : MacroFeaturePMPHandler
    {
        /// <summary>
        /// Hands the page's close, with the reason OnClose kept, to
        /// WeldingMacroFeaturePMP.AfterClose.
        /// </summary>
        public WeldingMacroFeaturePMPHandler(WeldingMacroFeaturePMP page) : base(page.AfterClose)
        {
        }
    }
}
