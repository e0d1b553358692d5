using Interop.Interfaces;
using SolidWorks.Interop.sldworks;

namespace SwUtils
{
    /// <summary>A component of an assembly that is bought, not made (or is left out of the quote).</summary>
    public class swHardware : IHardware
    {
        private readonly string mComponentName;

        public swHardware(IComponent2 comp, SldWorks swApp)
        {
            SwApp = swApp;
            Component = comp;
            mComponentName = comp.Name2;
            Document = comp.IGetModelDoc();
            Name = swDocInfo.GetName(Document);
        }

        public SldWorks SwApp { get; }
        public IComponent2 Component { get; private set; }
        public IModelDoc2 Document { get; private set; }
        public string Name { get; }
        public bool Excluded { get; set; }

        /// <summary>The same hardware: the same document in the same configuration.</summary>
        public bool Compare(swHardware other)
        {
            return other != null && other.Document == Document
                && other.Component?.ReferencedConfiguration == Component?.ReferencedConfiguration;
        }

        /// <summary>Finds the component again in the reopened assembly.</summary>
        public void RefreshSwReference(IAssemblyDoc doc)
        {
            var comp = doc.GetComponentByName(mComponentName)
                ?? doc.GetComponentByName(mComponentName.Substring(mComponentName.LastIndexOf('\\') + 1));
            if (comp != null)
            {
                Component = comp;
                Document = comp.IGetModelDoc();
            }
            else
            {
                swDocInfo.LogInformationHandler("Hardware component " + mComponentName + " was not found in the assembly");
            }
        }
    }
}
