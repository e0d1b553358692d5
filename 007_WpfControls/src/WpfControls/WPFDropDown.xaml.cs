/*
 * A grid wrapping a combo box that lists every ProcessType value and reports the chosen one
 * through OnSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Utils;

namespace WpfControls
{
    /// <summary>
    /// Interaction logic for WPFDropDown.xaml
    /// </summary>
    public partial class WPFDropDown : Grid
    {
        public delegate void WPFDropDownEventHandler(ProcessType process); //Delegate
        public event WPFDropDownEventHandler OnSelectionChanged; //Event

        public WPFDropDown()
        {
            InitializeComponent();
            // NaN is WPF's Auto size, so the grid sizes to its content.
            this.Width = double.NaN;
            this.Height = double.NaN;
        }
        void Init(object sender, EventArgs e)
        {
            IEnumerable<ProcessType> enumValues = Enum.GetValues(typeof(ProcessType)).Cast<ProcessType>();

            // Each item pairs the text from ToDisplayString with the enum value itself, and index
            // 0 selects the first value listed.
            TheComboBox.ItemsSource = enumValues.Select(v => new { Text = v.ToDisplayString(), Value = v });
            TheComboBox.SelectedIndex = 0;
        }

        void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is raised without a subscriber, or when the selected value is not a
            // ProcessType.
            if (OnSelectionChanged != null && TheComboBox.SelectedValue is ProcessType)
            {
                OnSelectionChanged((ProcessType)TheComboBox.SelectedValue);
            }
        }
    }
}
