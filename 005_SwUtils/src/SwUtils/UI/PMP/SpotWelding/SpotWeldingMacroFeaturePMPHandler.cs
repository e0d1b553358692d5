namespace SwUtils.UI.PMP
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Receives the calls SolidWorks makes to the spot welding PropertyManager page.
    /// </summary>
    [ComVisible(true)]
    public class SpotWeldingMacroFeaturePMPHandler : MacroFeaturePMPHandler
    {
        /// <summary>
        /// Hands the page's close, with the reason OnClose kept, to
        /// SpotWeldingMacroFeaturePMP.AfterClose.
        /// </summary>
        public SpotWeldingMacroFeaturePMPHandler(SpotWeldingMacroFeaturePMP page) : base(page.AfterClose)
        {
        }
    }
}
