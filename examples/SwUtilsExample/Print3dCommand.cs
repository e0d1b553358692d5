/*
 * Console command that builds R3dPartInfo for the open part with a default MaterialWCF. It prints
 * the part's size in millimetres and inches, its volume and its validation errors.
 */
using System;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;
using SwUtils;

namespace SwUtilsExample
{
    // print3d MODEL.xml: what R3dPartInfo finds of a part to 3D print - its size, volume and validation errors.
    public static class Print3dCommand
    {
        public static void Run(SldWorks swApp, ModelDoc2 doc, string[] args)
        {
            var info = new R3dPartInfo(doc, swApp, new MaterialWCF(), null);
            // Millimetres are the metre sizes times 1000, rounded to 0.01 mm; the inch sizes are
            // read from the info, not converted here.
            Console.WriteLine("part " + info.PartName + ": " + Math.Round(info.SizeX * 1000, 2) + " x " + Math.Round(info.SizeY * 1000, 2) + " x " + Math.Round(info.SizeZ * 1000, 2)
                + " mm (" + Math.Round(info.PartSizeInInches.X, 3) + " x " + Math.Round(info.PartSizeInInches.Y, 3) + " x " + Math.Round(info.PartSizeInInches.Z, 3) + " in)");
            Console.WriteLine("volume " + Math.Round(info.PartVolume * 1e9) + " mm3");
            Console.WriteLine("errors: " + string.Join("; ", info.ParseErrors));
        }
    }
}
