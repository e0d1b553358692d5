/*
 * Analyses a sample machined assembly through the internal RmAssemblyInfo and checks its parts and
 * hardware lists. It also checks the effect of moving a part to hardware in the dialog, an
 * assembly emptied of all its components, and the size limit above which a bought part is machined
 * instead.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Interop.Interfaces;
using Interop.UI;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;
using SolidWorks.StandIn;
using SwUtils;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    // S4: a machined assembly's parts and hardware, and a part the user moves to the hardware in the dialog.
    // one dialog at a time: the tests answer whatever dialog their thread's message loop shows (Application.OpenForms is shared)
    [Collection("WinForms dialogs")]
    public class MachinedAssemblyTests
    {
        // RmAssemblyInfo is internal to SwUtils and nothing public creates it
        private static IRmAssemblyInfo Analyse(ModelDoc2 doc, SldWorks app, MaterialWCF material) =>
            (IRmAssemblyInfo)Activator.CreateInstance(typeof(RmPartInfo).Assembly.GetType("SwUtils.RmAssemblyInfo"),
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { doc, app, material }, null);

        [Fact]
        public void PartChosenAsHardwareLeavesTheQuote()
        {
            var app = Host.Start();
            var doc = Models.Open(app, "s7_assembly.xml");
            var material = new MaterialWCF { MaterialGroupId = 2 };
            var info = Analyse(doc, app, material);

            // Opening the model must leave it as the host's active document.
            Assert.Same(doc, app.IActiveDoc2);
            Assert.Equal(2, info.Parts.Single(p => p.Key.Name == "s7_block").Value);   // analysed once, counted twice
            // Hardware keeps its order and an Excluded flag per part: three pins that are not
            // excluded and one bracket that is.
            Assert.Equal(new[] { "s7_pin 3 False", "s7_bracket 1 True" }, info.Hardware.Select(h => h.Key.Name + " " + h.Value + " " + h.Key.Excluded));

            EventHandler user = (s, e) =>
            {
                foreach (var dialog in Application.OpenForms.OfType<HardwareDialog>().ToList())
                {
                    var grid = dialog.Controls.OfType<DataGridView>().Single();
                    // Column 0 holds the item name and column 3 the action. Setting DialogResult
                    // on a modal dialog closes it without clicking a button, and the ToList copy
                    // keeps the loop off OpenForms while forms close.
                    grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "s7_block").Cells[3].Value = HardwareDialog.ItemActions.TOHARDWARE.ToString();
                    dialog.DialogResult = DialogResult.OK;
                }
            };
            Application.Idle += user;
            try { info.ShowHardwareDialog(material, IntPtr.Zero); }
            finally { Application.Idle -= user; }

            Assert.Empty(info.Parts);
            // The moved block keeps its count of 2 and is added after the existing hardware
            // entries.
            Assert.Equal(new[] { "s7_pin 3", "s7_bracket 1", "s7_block 2" }, info.Hardware.Select(h => h.Key.Name + " " + h.Value));
        }

        [Fact]
        public void AssemblyWithNoComponentsHasNoPartsAndNoHardware()
        {
            var app = Host.Start();
            // The callback strips every component element from the model before it is opened.
            var doc = SheetMetalTests.Open(app, "s7_assembly.xml", x => x.Descendants("component").Remove());
            var info = Analyse(doc, app, new MaterialWCF { MaterialGroupId = 2 });
            Assert.Empty(info.Parts);
            // RmParts is read by reflection because it is not on IRmAssemblyInfo; GetProperty with
            // no flags finds only a public property.
            Assert.Empty((System.Collections.IEnumerable)info.GetType().GetProperty("RmParts").GetValue(info));
            Assert.Empty(info.Hardware);
        }

        // bought hardware of a machined assembly stays within 4" x 1"
        [Theory]
        [InlineData("0.1 0.02 0.02", false)]
        [InlineData("0.11 0.005 0.005", true)]
        [InlineData("0.03 0.03 0.005", true)]
        public void PartsTooBigForHardwareAreMachined(string size, bool tooBig)
        {
            var doc = MachinedPartTests.OpenXml(Host.Start(), "s7_hardware", "<feature name='Boss-Extrude1' type='Extrusion'><box min='0 0 0' size='" + size + "'/></feature>");

            // Worked through with 4" = 0.1016 m and 1" = 0.0254 m: 0.1 x 0.02 x 0.02 fits; 0.11 is
            // longer than 0.1016; in 0.03 x 0.03 x 0.005, two sides exceed 0.0254.
            Assert.Equal(tooBig, doc.IsHardwarePartTooBig());
        }
    }
}
