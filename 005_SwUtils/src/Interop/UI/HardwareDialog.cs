/*
 * Lists an assembly's parts and each non-excluded hardware item in a grid, one row per item, with
 * an action cell that offers NOTHING or the single move that fits its kind: a part can go
 * TOHARDWARE and a hardware item TOPART. Every row starts at NOTHING. After the dialog closes, the
 * caller reads the choices with GetGridValues as strings of ItemActions names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Interop.Interfaces;

namespace Interop.UI
{
    /// <summary>
    /// Lists the parts and the hardware found in a machined assembly and lets the user
    /// move a hardware item to the parts to quote, or a part to the hardware.
    /// </summary>
    public class HardwareDialog : Form
    {
        public enum ItemActions
        {
            NOTHING,
            TOPART,
            TOHARDWARE,
        }

        private const string PART = "Part";
        private const string HARDWARE = "Hardware";

        private DataGridView mGrid;
        private DataGridViewTextBoxColumn mNameColumn;
        private DataGridViewComboBoxColumn mActionColumn;

        public HardwareDialog(IRmAssemblyInfo info)
        {
            // Must run first, because AddRow needs mGrid and mActionColumn to exist.
            InitializeComponent();

            foreach (var part in info.Parts)
                AddRow(part.Key.Name, PART, part.Value, ItemActions.TOHARDWARE);
            // Excluded hardware gets no row, so GetGridValues returns no entry for it.
            foreach (var hardware in info.Hardware.Where(h => !h.Key.Excluded))
                AddRow(hardware.Key.Name, HARDWARE, hardware.Value, ItemActions.TOPART);
        }

        /// <summary>
        /// The chosen action of each listed item: item name -> ItemActions name.
        /// </summary>
        public Dictionary<string, string> GetGridValues()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // Names are the keys, so if two rows share a name, the later row's action overwrites
            // the earlier one.
            foreach (DataGridViewRow row in mGrid.Rows)
                values[(string)row.Cells[mNameColumn.Index].Value] = (string)row.Cells[mActionColumn.Index].Value;
            return values;
        }

        private void AddRow(string name, string type, int count, ItemActions move)
        {
            // The values fill Name, Type and Qty in column order. The action cell stays empty
            // until it is set below.
            int index = mGrid.Rows.Add(name, type, count);
            var action = (DataGridViewComboBoxCell)mGrid.Rows[index].Cells[mActionColumn.Index];
            // The items are added to this cell only, not to the column, so each row offers just
            // its own two choices.
            action.Items.Add(ItemActions.NOTHING.ToString());
            action.Items.Add(move.ToString());
            action.Value = ItemActions.NOTHING.ToString();
        }

        private void InitializeComponent()
        {
            mNameColumn = new DataGridViewTextBoxColumn { HeaderText = "Name", ReadOnly = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
            mActionColumn = new DataGridViewComboBoxColumn { HeaderText = "Action", Width = 110 };
            mGrid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                EditMode = DataGridViewEditMode.EditOnEnter,
            };
            mGrid.Columns.AddRange(new DataGridViewColumn[]
            {
                mNameColumn,
                new DataGridViewTextBoxColumn { HeaderText = "Type", ReadOnly = true, Width = 70 },
                new DataGridViewTextBoxColumn { HeaderText = "Qty", ReadOnly = true, Width = 40 },
                mActionColumn,
            });

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Top, Left = 230, Top = 8 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Top, Left = 315, Top = 8 };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            var caption = new Label { Dock = DockStyle.Top, Height = 30, Text = "Choose which hardware items are parts to quote and which parts are hardware:" };

            Text = "Hardware";
            ClientSize = new System.Drawing.Size(400, 300);
            Controls.Add(mGrid);
            Controls.Add(caption);
            Controls.Add(buttons);
            buttons.Controls.AddRange(new Control[] { ok, cancel });   // once docked: anchored to the dialog's width
            AcceptButton = ok;
            CancelButton = cancel;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
        }
    }
}
