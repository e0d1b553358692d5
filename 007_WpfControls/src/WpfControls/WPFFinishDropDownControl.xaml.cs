/*
 * A user control whose Finishes dependency property is filled on construction with the first table
 * read from finishes.xml in the application's base directory; SelectedFinish is a bindable string
 * property that defaults to null.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace WpfControls
{
    /// <summary>
    /// Interaction logic for WPFFinishDropDownControl.xaml
    /// </summary>
    public partial class WPFFinishDropDownControl : UserControl
    {
        #region Dependency Properties
        public static readonly DependencyProperty FinishesProperty = DependencyProperty.Register("Finishes", typeof(DataTable), typeof(WPFFinishDropDownControl), new UIPropertyMetadata(null));
        public DataTable Finishes
        {
            get { return (DataTable)GetValue(FinishesProperty); }
            set { SetValue ( FinishesProperty, value ); }
        }

        public static readonly DependencyProperty SelectedFinishProperty = DependencyProperty.Register("SelectedFinish", typeof(string), typeof(WPFFinishDropDownControl), new UIPropertyMetadata(null));
        public string SelectedFinish
        {
            get { return (string)GetValue(SelectedFinishProperty); }
            set { SetValue(SelectedFinishProperty, value); }
        }
        #endregion Dependency Properties

        public WPFFinishDropDownControl()
        {
            InitializeComponent();
            // Loading happens in the constructor, so a missing or unreadable file makes creating
            // the control throw.
            Finishes = GetData();
        }

        public DataTable GetData()
        {
            var ds = new DataSet();

            var strDataDir = AppDomain.CurrentDomain.BaseDirectory;

            ds.ReadXml(Path.Combine(strDataDir, "finishes.xml"));
            // DataSet.ReadXml infers the tables from the XML and only the first is used, so a file
            // that yields no table makes this index throw.
            return ds.Tables[0];
        }
    }
}
