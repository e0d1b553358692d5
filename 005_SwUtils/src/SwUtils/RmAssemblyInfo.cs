using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;
using Interop;
using Interop.Interfaces;
using Interop.UI;

namespace SwUtils
{
    public static class IRmAssemblyInfoExtension
    {
        public static void ShowHardwareDialog(this IRmAssemblyInfo info, MaterialWCF selectedMaterial, IntPtr parentHandler)
        {
            ProgressWindowHelper.CloseSafe();
            if (info.Parts.Count == 0)
                if (info.Hardware.All(h => h.Key.Excluded == true))
                    return;


            Dictionary<string, string> GridValues = new Dictionary<string, string>();
            using (HardwareDialog dialog = new HardwareDialog(info))
            {
                if(dialog.ShowDialog(new Win32Window(parentHandler))== System.Windows.Forms.DialogResult.OK)
                    GridValues = dialog.GetGridValues();
            }
            
            if((info as RmAssemblyInfo).UpdateParts(selectedMaterial,GridValues))
            {
                info.ShowErrors(parentHandler);
            }
        }
    }

    internal class RmAssemblyInfo : GeneralSwAssemblyInfo, IRmAssemblyInfo
    {
        private Dictionary<RmPartInfo, int> mParts;
        public Dictionary<IRmPartInfo, int> RmParts {
            get
            {
                return mParts.ToDictionary(part => part.Key as IRmPartInfo, part => part.Value);
            }
        }

        public override DocumentType DocumentType
        {
            get
            {
                return DocumentType.ASSEMBLY;
            }
        }

        public override Dictionary<GeneralSwPartInfo, int> GeneralParts
        {
            get
            {
                return mParts.ToDictionary(part => part.Key as GeneralSwPartInfo, part => part.Value);
            }
        }

        public RmAssemblyInfo(IAssemblyDoc doc,SldWorks swApp, MaterialWCF selectedMaterial) : base(swApp, doc, selectedMaterial)
        {
            if (mParts == null) mParts = new Dictionary<RmPartInfo, int>();
        }

        internal bool UpdateParts(MaterialWCF selectedMaterial, Dictionary<string, string> gridValues)
        {
            bool result = false;
            foreach (var gridValue in gridValues)
            {
                if (gridValue.Value == HardwareDialog.ItemActions.NOTHING.ToString())
                    continue;
                else if(gridValue.Value == HardwareDialog.ItemActions.TOPART.ToString())
                {
                    if(!mParts.Keys.Any(x=>x.Name == gridValue.Key))
                    {
                        HardwareToPart(selectedMaterial, gridValue.Key);
                        if(mParts.Keys.Any(x => x.Name == gridValue.Key && x.ParseErrors.Count() > 0))
                        {
                            result = true;
                        }
                    }
                }
                else if(gridValue.Value == HardwareDialog.ItemActions.TOHARDWARE.ToString())
                {
                    if(!swHardware.Any(x=>x.Name == gridValue.Key))
                    {
                        PartToHardware(selectedMaterial, gridValue.Key);
                    }
                }
            }
            return result;
        }
        private void PartToHardware(MaterialWCF selectedMaterial, string name)
        {
            if (!mParts.Any(p => p.Key.Name == name))
                return;

            var part = mParts.FirstOrDefault(p => p.Key.Name == name);

            for (int i = 0; i < part.Value; i++)
            {
                mParts.Remove(part.Key);
                AddHardware(part.Key.Component, false);
            }
        }

        private void HardwareToPart(MaterialWCF selectedMaterial, string name)
        {
            var hws = swHardware.Where(x=>x.Name == name);
            if (hws == null)
                return;

            foreach(var hw in hws)
            {
                RemoveHardware(hw);
                addMachiningPart(hw.Component.IGetModelDoc(), hw.Component, this.SwApp, selectedMaterial);
            }
        }

        protected override void ProcessComponent(IComponent2 comp, MaterialWCF selectedMaterial)
        {
            if (mParts == null)
                mParts = new Dictionary<RmPartInfo, int>();

            var doc = comp.GetModelDoc2() as IModelDoc2;

            var size = Utils.GetPartSize(doc);
            if ((size.X == 0 && size.Y == 0 && size.Z == 0) || (!AllowSMInMachiningAssembly && Utils.IsSheetMetalPart(doc)))
            {
                AddHardware(comp, true);
                return;
            }
            if (Utils.IsHardwarePartTooBig(doc))
            {
                addMachiningPart(doc, comp, SwApp, selectedMaterial);
            }
            else
            {
                AddHardware(comp, false);
            }
        }

        private void addMachiningPart(IModelDoc2 doc, IComponent2 comp, SldWorks swApp, MaterialWCF selectedMaterial)
        {
            ProgressWindowHelper.CurrentPrefix = comp.Name2;
            try
            {
                foreach (var part in mParts)
                {
                    if (part.Key.SwModelDoc == doc && part.Key.Component.ReferencedConfiguration == comp.ReferencedConfiguration)
                    {
                        mParts[part.Key]++;
                        return;
                    }
                }

                var fileInfo = new RmPartInfo(doc, swApp, selectedMaterial, comp);

                mParts.Add(fileInfo, 1);
            }
            catch (Exception Ex)
            {
                LogWithInfo("Unable to get PartInfo for " + doc.GetTitle());
                LogWithInfo(Ex);
            }
            finally
            {
                ProgressWindowHelper.CurrentPrefix = "";
            }
        }

    }
}
