// Stand-in for SolidWorks.Interop.swpublished: the interfaces SolidWorks calls on an add-in's own classes.
namespace SolidWorks.Interop.swpublished
{
    // A macro feature's class (found by its ProgId): SolidWorks calls Edit when the user edits the feature,
    // Regenerate on each rebuild, Security to ask what the user may do with it.
    public interface ISwComFeature
    {
        object Edit(object app, object modelDoc, object feature);
        object Regenerate(object app, object modelDoc, object feature);
        object Security(object app, object modelDoc, object feature);
    }

    // A PropertyManager page's handler: SolidWorks calls AfterActivation when the page is shown,
    // OnClose with the reason (swPropertyManagerPageCloseReasons_e) when the user closes it, then AfterClose.
    public interface IPropertyManagerPage2Handler9
    {
        /// <summary>
        /// Only these three of the real handler's many callbacks are declared here.
        /// </summary>
        void AfterActivation();
        void OnClose(int Reason);
        void AfterClose();
    }
}
