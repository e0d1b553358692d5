using Interop;
using Interop.DocumentValidation;
using Interop.Interfaces;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Utils;


namespace SwUtils
{
    public abstract class GeneralSwAssemblyInfo : swDocInfo, IAssemblyInfo
    {
        public abstract Dictionary<GeneralSwPartInfo, int> GeneralParts { get; }

        List<swHardware> mHardware = new List<swHardware>();

        public IAssemblyDoc SwAssemblyDoc { get; protected set; }
        public string AssemblyPath { get; protected set; }

        Size3D mBoundingBox;
        public Size3D BoundingBox => mBoundingBox;

        public Dictionary<IPartInfo, int> Parts => GeneralParts?.ToDictionary(item => (IPartInfo)item.Key, item => item.Value) ?? new Dictionary<IPartInfo, int>();

        public IEnumerable<swHardware> swHardware => mHardware;

        public Dictionary<swHardware, int> TypedHardware
        {
            get
            {
                Dictionary<swHardware, int> ret = new Dictionary<swHardware, int>();
                foreach (swHardware hardware in mHardware)
                {
                    swHardware matching = ret.Where(h => h.Key.Compare(hardware)).FirstOrDefault().Key;
                    if (matching != null)
                    {
                        ret[matching]++;
                    }
                    else
                    {
                        ret.Add(hardware, 1);
                    }
                }
                return ret;
            }
        }

        public IEnumerable<swHardware> ExcludedHardware
        {
            get
            {
                List<swHardware> ret = new List<swHardware>();
                foreach (swHardware hardware in mHardware.Where(hw => hw.Excluded))
                {
                    if (!ret.Any(h => h.Compare(hardware)))
                    {
                        ret.Add(hardware);
                    }
                }
                return ret;
            }
        }

        public Dictionary<IHardware, int> Hardware => TypedHardware?.ToDictionary(hw => (IHardware)hw.Key, hw => hw.Value) ?? new Dictionary<IHardware, int>();

        public override IEnumerable<ValidationError> ParseErrors
        {
            get
            {
                return GeneralParts.Keys.SelectMany(part => part.ParseErrors);
            }
            set
            {
                //skip setting - there are no assembly-based errors.
            }
        }

        public bool EnableDfmImages { get; private set; }
        public string PartUniqueId { get; private set; }

        public GeneralSwAssemblyInfo(SldWorks swApp, IAssemblyDoc doc, MaterialWCF selectedMaterial, string partUniqueId = null, bool enableDfmImages = true)
            : base(swApp, doc as IModelDoc2)
        {
            SwAssemblyDoc = doc;
            PartUniqueId = partUniqueId;
            EnableDfmImages = enableDfmImages;
            AssemblyPath = (doc as IModelDoc2).GetPathName();
            double[] dims = doc.GetBox(0) as double[];
            mBoundingBox = new Size3D(Math.Abs(dims[0] - dims[3]), Math.Abs(dims[1] - dims[4]), Math.Abs(dims[2] - dims[5]));
            ParseAssembly(selectedMaterial);
        }

        protected GeneralSwAssemblyInfo() { }

        private void ParseAssembly(MaterialWCF selectedMaterial)
        {
            object[] components = SwAssemblyDoc.GetComponents(false) as object[];
            if (components == null || components.Length == 0)
                return;
            ProgressWindowHelper.CurrentMultiplier /= components.Length;
            try
            {
                foreach (IComponent2 comp in components)
                {
                    if (comp != null && comp.IsHiddenRecursive()==false && comp.IGetModelDoc() is IPartDoc)
                    {
                        ProcessComponent(comp, selectedMaterial);
                    }
                    else
                    {
                        ProgressWindowHelper.Report(comp?.Name2 ?? "", 100);
                    }
                }
            }
            finally
            {
                ProgressWindowHelper.CurrentMultiplier *= components.Length;
            }
        }

        protected abstract void ProcessComponent(IComponent2 comp, MaterialWCF selectedMaterial);

        protected void AddHardware(IComponent2 comp, HardwareType hardwareType)
        {
            ProgressWindowHelper.Report(comp.Name2, 100);
            swHardware hw = new swHardware(comp, SwApp);
            if (comp.IGetModelDoc().IsHardwarePartTooBig(hardwareType)) { hw.Excluded = true; }
            mHardware.Add(hw);
        }

        protected void AddHardware(IComponent2 comp, bool excluded)
        {
            ProgressWindowHelper.Report(comp.Name2, 100);
            swHardware hw = new swHardware(comp, SwApp);
            hw.Excluded = excluded;
            mHardware.Add(hw);
        }

        protected void RemoveHardware(swHardware hardware)
        {
            mHardware = mHardware.Where(x => x.Document != hardware.Document).ToList();
        }

        public override void ValidateMaterial(MaterialWCF selectedMaterial)
        {
            foreach (var item in GeneralParts)
            {
                item.Key.ValidateMaterial(selectedMaterial);
            }
        }
    }
}
