/*
 * Adds prices, quantity and a description to a sheet metal part's quote.
 */
using System;

namespace WpfControls
{
    public class QuoteSheetMetalInfo : QuoteDocumentInfo
    {
        public double PriceEach;
        public double Quantity;
        public double PriceTotal;
        public String ExtendedInfo;
    }
}
