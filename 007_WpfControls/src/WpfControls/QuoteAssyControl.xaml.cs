/*
 * Builds the tooltip view of an assembly quote: name, description, formatted prices and quantity,
 * then one expander per part category whose nested expanders each hold a QuotePartControl for one
 * part. Prices go through ToolTipControl.FormatCurrency, so they use whatever formatter
 * ToolTipControl.SetText last stored. A nonzero allowedHeight caps the scroll area, while zero
 * leaves it at its XAML size.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WpfControls
{
    /// <summary>
    /// Interaction logic for QuoteAssyControl.xaml
    /// </summary>
    public partial class QuoteAssyControl : UserControl
    {
        public QuoteAssyControl(QuoteAssyInfo info, double allowedHeight)
        {
            InitializeComponent();
            if (allowedHeight != 0)
            {
                // Measuring with unlimited space fills in the name label's DesiredSize; for
                // example, allowedHeight 400 with a 25-high label gives a 345-high scroll area.
                Measure(new Size(double.MaxValue, double.MaxValue));
                
                // subtract off a pad to account for the scroll viewer suboptimal behavior
                mContent_scroll.Height = allowedHeight - mAssyName_lbl.DesiredSize.Height - 30;
            }
            
            initTextFields(info);
        }

        private void initTextFields(QuoteAssyInfo info)
        {
            mAssyName_lbl.Content = info.DocumentName;
            mExtendedInfo_lbl.Text = info.mExtendedDescription;
            mPriceEach_lbl.Content = ToolTipControl.FormatCurrency(info.PriceEach);
            mPriceTotal_lbl.Content = ToolTipControl.FormatCurrency(info.PriceTotal);
            mQuantity_lbl.Content = info.Quantity;

            fillPartsExpander(info.SheetMetalParts, mSheetMetalParts_exp, "Sheet Metal Parts:");
            fillPartsExpander(info.MachineParts, mMachineParts_exp, "MachineParts:");
            fillPartsExpander(info.ExcludedParts, mExcludedParts_exp, "Excluded Parts:");
            
        }

        void fillPartsExpander(Dictionary<QuoteDocumentInfo, int> parts, Expander expander, string headerText)
        {
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Vertical;

            int total = 0;
            // A null or empty dictionary hides the expander, and Hidden still reserves its layout
            // space.
            if (parts != null && parts.Count > 0)
            {
                foreach (var kvp in parts)
                {
                    total += kvp.Value;
                    Expander partExpander = new Expander();
                    partExpander.Header = kvp.Value.ToString() + " x  " + kvp.Key.DocumentName;
                    partExpander.ToolTip = partExpander.Header;
                    // Passing 0 makes each part control skip its height limit and lay out its
                    // content directly.
                    partExpander.Content = new QuotePartControl(kvp.Key, 0.0);
                    
                    stackPanel.Children.Add(partExpander);
                }
                // The header counts pieces, not distinct parts: {A: 2, B: 3} gives "Sheet Metal
                // Parts: 5".
                expander.Header = headerText + " " + total.ToString();
                expander.Content = stackPanel;
            }
            else expander.Visibility = Visibility.Hidden;
        }
    }
}
