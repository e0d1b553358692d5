/*
 * Collects the validation errors of an assembly's parts into one text and shows it in a modal,
 * read-only dialog. The text has each part's name followed by its errors, one per indented line,
 * written with ValidationError.ToString. If no part has an error, no dialog opens.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Interop.Interfaces;
using Utils;

namespace Interop.UI
{
    public static class IAssemblyInfoExtension
    {
        /// <summary>
        /// Shows the validation errors of the assembly's parts in a small dialog owned by the parent window.
        /// </summary>
        public static void ShowErrors(this IAssemblyInfo info, IntPtr parentHandle)
        {
            StringBuilder text = new StringBuilder();
            // Only the part keys are read, so a part's count never repeats its errors. Parts whose
            // ParseErrors is null or empty are skipped.
            foreach (var part in info.Parts.Keys.Where(p => p.ParseErrors != null && p.ParseErrors.Any()))
            {
                text.AppendLine(part.Name + ":");
                foreach (var error in part.ParseErrors)
                    text.AppendLine("    " + error);
            }
            // An empty text means that no part had errors.
            if (text.Length == 0)
                return;

            using (Form form = new Form { Text = "Validation errors", ClientSize = new Size(400, 250), StartPosition = FormStartPosition.CenterParent,
                MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                // The filling text box is added before the bottom-docked button, so the button
                // takes its strip first and the text box fills what is left.
                form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Text = text.ToString() });
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                // The handle is wrapped as the owner window, so the dialog centres on that parent
                // and blocks until OK is pressed.
                form.ShowDialog(new Win32Window(parentHandle));
            }
        }
    }
}
