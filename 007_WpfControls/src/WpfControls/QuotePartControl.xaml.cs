/*
 * Shows one part's quote: always its name, and for sheet metal parts also the description and
 * formatted prices. The constructor first fixes the layout from allowedHeight, then fills the
 * fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WpfControls
{
    /// <summary>
    /// Interaction logic for QuotePartControl.xaml
    /// </summary>
    public partial class QuotePartControl : UserControl
    {
        public QuotePartControl(QuoteDocumentInfo info, double allowedHeight)
        {
            InitializeComponent();
            if ( allowedHeight != 0 )
            {
                Measure(new Size(Double.MaxValue,Double.MaxValue));
                // Unlike the assembly control, no extra pad is subtracted: allowedHeight 300 with
                // a 20-high name label gives 280.
                mContent_scroll.Height = allowedHeight - mPartName_lbl.DesiredSize.Height;
            }
            else
            {
                // With no height limit, the scroll viewer is emptied and the scrollable panel is
                // placed straight into the top panel, so the content takes its natural height.
                mContent_scroll.Content = null;
                mTop_pnl.Children.Add(mScrollable_pnl);
            }

            initTextFields(info);
        }

        private void initTextFields(QuoteDocumentInfo info)
        {
            mPartName_lbl.Content = info.DocumentName;

            if (info is QuoteSheetMetalInfo)
            {
                QuoteSheetMetalInfo quoteSheetMetalInfo = info as QuoteSheetMetalInfo;
                mExtendedInfo_lbl.Text = quoteSheetMetalInfo.ExtendedInfo;
                mExtendedInfo_lbl.ToolTip = quoteSheetMetalInfo.ExtendedInfo;
                // Both prices must be nonzero; a zero in either hides the whole price grid,
                // quantity included.
                if (quoteSheetMetalInfo.PriceEach != 0 && quoteSheetMetalInfo.PriceTotal != 0)
                {
                    mPriceEach_lbl.Content = ToolTipControl.FormatCurrency(quoteSheetMetalInfo.PriceEach);
                    mPriceTotal_lbl.Content = ToolTipControl.FormatCurrency(quoteSheetMetalInfo.PriceTotal);
                    mQuantity_lbl.Content = quoteSheetMetalInfo.Quantity;
                }
                else
                {
                    // if there is no price on this sheet metal, then there probably wasn't a cut size as well.  it could be an unrealistic part.  
                    mPrice_Grid.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                mPrice_Grid.Visibility = Visibility.Hidden;
            }
        }
    }
}
