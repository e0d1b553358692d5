/*
 * Holds an assembly's quote: descriptive fields, prices and quantity, plus three dictionaries that
 * map each part to its count, which QuoteAssyControl turns into expanders.
 */
using System.Collections.Generic;

namespace WpfControls
{
    public class QuoteAssyInfo : QuoteDocumentInfo
    {
        public string Material;
        public string Finish;
        public string Color;
        public double WeldmentInches;
        public int SpotWelds;
        public double PriceEach;
        public double Quantity;
        public double PriceTotal;
        public Dictionary<QuoteDocumentInfo, int> SheetMetalParts;
        public Dictionary<QuoteDocumentInfo, int> MachineParts;
        public Dictionary<QuoteDocumentInfo, int> ExcludedParts;
        public string mExtendedDescription;
    }
}
