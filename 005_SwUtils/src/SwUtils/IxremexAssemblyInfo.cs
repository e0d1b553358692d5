using System;
using System.Collections.Generic;
using System.Linq;
using Interop;
using Interop.DocumentValidation;
using Interop.Interfaces;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;
using Utils;

namespace SwUtils
{
    public class IxremexAssemblyInfo : GeneralSwAssemblyInfo, IIxremexAssemblyInfo
    {
        Dictionary<IxremexPartInfo, int> mParts;

        public override Dictionary<GeneralSwPartInfo, int> GeneralParts => mParts.ToDictionary(p => (GeneralSwPartInfo)p.Key, p => p.Value);

        public Dictionary<IxremexPartInfo, int> SwParts => mParts;
        public Dictionary<IIxremexPartInfo, int> IxremexParts => SwParts?.ToDictionary(item => (IIxremexPartInfo)item.Key, item => item.Value) ?? new Dictionary<IIxremexPartInfo, int>();
        public override DocumentType DocumentType => DocumentType.IXREMEX;


        public IxremexAssemblyInfo(IAssemblyDoc doc, SldWorks swApp, MaterialWCF selectedMaterial, string partUniqueId, bool enableDfmImages = true)
            : base(swApp, doc, selectedMaterial, partUniqueId, enableDfmImages)
        {
            this.PrintInfo();
            if (mParts == null || (!doc.GetSolidBodiesFromAssembly().Any()))
            {
                mParts = new Dictionary<IxremexPartInfo, int>();
            }
        }


        protected override string BuildErrorInfo(string text)
        {
            return "Error detected while processing a sheet-metal assembly model for RfqItemId: " + RfqItemId + ": " + text;
        }

        protected override Exception BuildException(string text)
        {
            return new ProcessingException(BuildErrorInfo(text));
        }

        protected override void LogWithInfo(Exception ex)
        {
            try
            {
                LogExceptionHandler(new Exception(BuildErrorInfo(ex.Message ?? ""), ex));
            }
            catch { }
        }

        protected override void LogWithInfo(string text)
        {
            try
            {
                LogErrorHandler(BuildErrorInfo(text));
            }
            catch { }
        }

        private void addSheetMetalPart(IModelDoc2 doc, IComponent2 comp, SldWorks swApp, MaterialWCF selectedMaterial)
        {
            ProgressWindowHelper.CurrentPrefix = comp.Name2;
            try
            {
                foreach (var part in mParts)
                {
                    if (part.Key.SwModelDoc == doc && part.Key.Component.ReferencedConfiguration == comp.ReferencedConfiguration)
                    {
                        mParts[part.Key] += 1;
                        return;
                    }
                }
                IxremexPartInfo info = new IxremexPartInfo(doc, swApp, selectedMaterial, comp, PartUniqueId, EnableDfmImages);
                mParts.Add(info, 1);
            }
            catch (Exception ex)
            {
                LogWithInfo("Unable to get PartInfo for " + doc.GetTitle());
                LogWithInfo(ex);
                throw BuildException(ex.Message);
            }
            finally
            {
                ProgressWindowHelper.CurrentPrefix = "";
            }
        }

        protected override void ProcessComponent(IComponent2 comp, MaterialWCF selectedMaterial)
        {
            if (mParts == null)
            {
                mParts = new Dictionary<IxremexPartInfo, int>();
            }

            ModelDoc2 doc = comp.IGetModelDoc();
            if (doc.IsSheetMetalPart())
            {
                addSheetMetalPart(doc, comp, SwApp, selectedMaterial);
            }
            else
            {
                AddHardware(comp, HardwareType.IxremexHardware);
            }
        }

        private void RefreshSwReferences(IAssemblyDoc doc)
        {
            LogInformationHandler("Refresh items started");

            foreach (var part in GeneralParts)
            {
                part.Key.RefreshSwReference(doc as IModelDoc2);
            }

            foreach (var hardware in swHardware)
            {
                hardware.RefreshSwReference(doc);
            }
            LogInformationHandler("Refresh items done");
        }
    }
}
