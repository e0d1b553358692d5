/*
 * Opens the spot welding or welding property page, and does so only when the active document is a
 * part or an assembly. If a sketch is open, spot welding leaves it only when a new feature is
 * being created. Welding always leaves an open sketch and clears the selection only when no
 * existing feature is passed.
 */
using SwUtils.MacroFeature;

namespace SwUtils.UI.PMP
{
    using SolidWorks.Interop.sldworks;

    public class PageManager
    {
        public static void ShowSpotWelding_page(SldWorks swApp,
                                                  IFeature feature = null)
        {
            if (swApp.IActiveDoc2 is IAssemblyDoc || swApp.IActiveDoc2 is IPartDoc)
            {
                // When editing, an open sketch is left open, because
                // SpotWeldingMacroFeaturePMP.Show places points in the active sketch.
                if (swApp.IActiveDoc2.SketchManager.ActiveSketch != null && feature == null)
                    swApp.IActiveDoc2.InsertSketch2(true);
                var _pmPage = new SpotWeldingMacroFeaturePMP(swApp);
                _pmPage.Show(feature);
            }
        }

        public static void ShowWelding_page(SldWorks swApp,
                                                  IFeature feature = null)
        {
            if (swApp.IActiveDoc2 is IAssemblyDoc || swApp.IActiveDoc2 is IPartDoc)
            {
                if (swApp.IActiveDoc2.SketchManager.ActiveSketch != null)
                    swApp.IActiveDoc2.InsertSketch2(true);
                var _pmPage = new WeldingMacroFeaturePMP(swApp);
                // When a feature is passed for editing, the current selection is kept so it can
                // feed the page.
                bool shouldClearSelection = feature == null;
                _pmPage.Show(feature, shouldClearSelection);
            }
        }
    }
}
