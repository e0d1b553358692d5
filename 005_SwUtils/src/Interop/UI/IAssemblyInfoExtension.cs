using System;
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
        /// Shows the validation errors of the assembly's parts in a message box owned by the parent window.
        /// </summary>
        public static void ShowErrors(this IAssemblyInfo info, IntPtr parentHandle)
        {
            StringBuilder text = new StringBuilder();
            foreach (var part in info.Parts.Keys.Where(p => p.ParseErrors != null && p.ParseErrors.Any()))
            {
                text.AppendLine(part.Name + ":");
                foreach (var error in part.ParseErrors)
                    text.AppendLine("    " + error);
            }
            if (text.Length == 0)
                return;

            MessageBox.Show(new Win32Window(parentHandle), text.ToString(), "Validation errors", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
