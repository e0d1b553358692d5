/*
 * Hosts the quote tooltip: SetText picks QuoteAssyControl for assembly data and QuotePartControl
 * for anything else, replacing the previous content. The currency formatter it receives lives in a
 * static field that both child controls read, so every instance shares it. Escape or the close
 * button raises Closed and hides the button, which starts hidden until ShowCloseButton is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfControls
{
    /// <summary>
    /// Interaction logic for ToolTipControl.xaml
    /// </summary>
    public partial class ToolTipControl : UserControl
    {
        public event Action Closed;

        static Func<double, String> s_FormatCurrency = null;

        public static Func<double, String> FormatCurrency
        {
            // With no formatter set, DefaultFormatCurrency is used, so 12.5 becomes "$12.50".
            get { return s_FormatCurrency ?? DefaultFormatCurrency; }
        }

        static String DefaultFormatCurrency(double value)
        {
            return "$" + value.ToString("0.00");
        }

        public ToolTipControl()
        {
            InitializeComponent();
            mClose_btn.Visibility = Visibility.Hidden;
            Loaded += ToolTipControl_Loaded;
            KeyDown += ToolTipControl_KeyDown;
        }

        void ToolTipControl_KeyDown(object sender, KeyEventArgs e)
        {
            if ( e.Key == Key.Escape)
            {
                if (Closed != null) Closed();
                HideCloseButton();
            }
        }

        public void SetText(QuoteDocumentInfo info, Func<double, String> formatCurrency)
        {
            // The formatter is stored before the child is built because the child's constructor
            // formats the prices; passing null restores the default.
            s_FormatCurrency = formatCurrency;
            if (info is QuoteAssyInfo)
            {
                // ActualHeight is 0 before this control is laid out, which makes the child skip
                // its height limit.
                var assyControl = new QuoteAssyControl(info as QuoteAssyInfo, ActualHeight);
                mContent_grd.Children.Clear();
                mContent_grd.Children.Add(assyControl);
            }
            else
            {
                var partControl = new QuotePartControl(info, ActualHeight);
                mContent_grd.Children.Clear();
                mContent_grd.Children.Add(partControl);
            }
        }

        public void ShowCloseButton()
        {
            mClose_btn.Visibility = Visibility.Visible;
        }

        public void HideCloseButton()
        {
            mClose_btn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Only the top-left radius is reported, truncated to an integer.
        /// </summary>
        public int CornerRadius { get { return (int)mLineBorder_brd.CornerRadius.TopLeft; } }

        void ToolTipControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void mClose_btn_Click(object sender, RoutedEventArgs e)
        {
            if (Closed != null) Closed();
            HideCloseButton();
        }
    }
}
