/*
 * Builds a small assembly on disk with one block and two identical pins, then analyses it through
 * the internal RmAssemblyInfo. It checks that choosing the pins as parts in the hardware dialog
 * moves them from the hardware list to the parts list. The dialog is modal, so the test answers it
 * from an Application.Idle handler that its message loop raises. The handler is removed afterwards
 * so it cannot answer another test's forms. The handler also reads and closes any other form that
 * appears, keeping that form's texts for the final assertions.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Interop.Interfaces;
using Interop.UI;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;
using SolidWorks.StandIn;
using SwUtils;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    // S4: the hardware dialog of a machined assembly moves the hardware the user chooses to the parts to quote.
    [Collection("WinForms dialogs")]
    public class HardwareDialogTests
    {
        private static IRmAssemblyInfo OpenAssembly(SldWorks app)
        {
            // The folder name is fixed, not random: CreateDirectory returns the folder as it is
            // when it already exists, and WriteAllText overwrites the three files on each run.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hardware_dialog")).FullName;
            File.WriteAllText(Path.Combine(dir, "block.xml"), "<part version='31'><feature name='Boss-Extrude1' type='Extrusion'><box min='0 0 0' size='0.1 0.05 0.02'/></feature></part>");
            File.WriteAllText(Path.Combine(dir, "pin.xml"), "<part version='31'><feature name='Boss-Extrude1' type='Extrusion'><box min='0 0 0' size='0.02 0.005 0.005'/></feature></part>");
            // Both pins point at pin.xml, so the analysis should report one pin with a quantity of
            // 2, as asserted below.
            File.WriteAllText(Path.Combine(dir, "asm.xml"), "<assembly version='31'><component name='block-1' file='block.xml'/>" +
                "<component name='pin-1' file='pin.xml' offset='0 0 0.02'/><component name='pin-2' file='pin.xml' offset='0 0.01 0.02'/></assembly>");
            int errors = 0, warnings = 0;
            // 2 is the assembly document type, the value Models.OpenFile passes as swDocASSEMBLY.
            var doc = app.OpenDoc6(Path.Combine(dir, "asm.xml"), 2, 0, "", ref errors, ref warnings);
            // RmAssemblyInfo is internal to SwUtils: the add-in creates it
            var type = typeof(IRmAssemblyInfoExtension).Assembly.GetType("SwUtils.RmAssemblyInfo");
            return (IRmAssemblyInfo)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null,
                new object[] { (IAssemblyDoc)doc, app, new MaterialWCF { MaterialGroupId = 1 } }, null);
        }

        [Fact]
        public void HardwareChosenToPartIsQuotedAsParts()
        {
            var app = Host.Start();
            var info = OpenAssembly(app);
            Assert.Equal(new[] { "block" }, info.Parts.Keys.Select(p => p.Name));
            Assert.Equal(2, info.Hardware.Single(h => h.Key.Name == "pin").Value);

            string shownErrors = null;
            bool buttonsInside = true;
            EventHandler user = (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    var dialog = form as HardwareDialog;
                    if (dialog != null)
                    {
                        var grid = dialog.Controls.OfType<DataGridView>().Single();
                        var pin = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "pin");
                        pin.Cells[3].Value = HardwareDialog.ItemActions.TOPART.ToString();
                        var buttons = dialog.Controls.OfType<Panel>().Single().Controls.OfType<Button>().ToList();
                        Assert.Equal(new[] { "OK", "Cancel" }, buttons.Select(b => b.Text));
                        // Maps each button's rectangle to screen coordinates and back into the
                        // dialog's client coordinates; with &=, a single clipped button turns the
                        // flag false for good.
                        foreach (var b in buttons) buttonsInside &= dialog.ClientRectangle.Contains(dialog.RectangleToClient(b.RectangleToScreen(b.ClientRectangle)));
                        buttons[0].PerformClick();
                    }
                    else
                    {
                        // Any other form open at idle time has its controls' texts joined with '|'
                        // and is then closed so the modal loop can go on; if no such form appears,
                        // shownErrors stays null and the Contains assertion below fails.
                        shownErrors = string.Join("|", form.Controls.Cast<Control>().Select(c => c.Text));
                        form.Close();
                    }
                }
            };
            Application.Idle += user;
            try { info.ShowHardwareDialog(new MaterialWCF { MaterialGroupId = 1 }, IntPtr.Zero); }
            finally { Application.Idle -= user; }

            Assert.Equal(2, info.Parts.Single(p => p.Key.Name == "pin").Value);
            Assert.Empty(info.Hardware);
            Assert.Contains("pin", shownErrors);
            Assert.True(buttonsInside);
        }
    }
}
