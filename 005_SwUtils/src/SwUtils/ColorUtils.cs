/*
 * Holds a fixed table of named colours, each stored as red, green and blue doubles made by
 * dividing a 0–255 channel value by 255.0, so every component lies between 0 and 1.
 */
using System.Collections.Generic;

namespace SwUtils
{
    public class color_utils
    {
        /// <summary>
        /// A plain value type with public mutable fields. The constructor takes channels in red,
        /// green, blue order and does no range checks, so values outside 0 to 1 can be stored.
        /// </summary>
        public struct rgb
        {
            public rgb(double red, double green, double blue)
            {
                r = red;
                g = green;
                b = blue;
            }
            public double r;
            public double g;
            public double b;
        }
        /// <summary>
        /// Keys are matched with the default case-sensitive comparer, and a missing key makes the
        /// indexer throw KeyNotFoundException, so lookups that may miss should use TryGetValue.
        /// Example: the first entry's red is 66 / 255.0, about 0.259.
        /// </summary>
        public static Dictionary<string, rgb> pl_colors = new Dictionary<string, rgb>()
        {
            { "pl-blue",      new rgb(66  / 255.0 , 157 / 255.0 , 202 / 255.0) },
            { "pl-orange",    new rgb(245 / 255.0 , 120 / 255.0 ,  40 / 255.0) },
            { "pl-green",     new rgb(132 / 255.0 , 189 / 255.0 ,  65 / 255.0) },
            { "pl-lt-yellow", new rgb(249 / 255.0 , 232 / 255.0 ,  32 / 255.0) },
            { "pl-red",       new rgb(222 / 255.0 ,  71 / 255.0 ,  24 / 255.0) },
            { "pl-dk-blue" ,  new rgb(60  / 255.0 ,  71 / 255.0 , 219 / 255.0) },
            { "pl-yellow",    new rgb(240 / 255.0 , 186 / 255.0 ,  39 / 255.0) },
            { "pl-lt-teal",   new rgb(150 / 255.0 , 219 / 255.0 , 222 / 255.0) },
            { "pl-deep-blue", new rgb(11  / 255.0 , 101 / 255.0 , 105 / 255.0) },
            { "pl-grn-yellow",new rgb(158 / 255.0 , 224 / 255.0 ,  54 / 255.0) },
            { "pl-dk-green",  new rgb(96  / 255.0 , 138 / 255.0 ,   0 / 255.0) },
            { "pl-med-blue",  new rgb(63  / 255.0 , 128 / 255.0 , 224 / 255.0) },
            { "pl-lt-green",  new rgb(191 / 255.0 , 219 / 255.0 , 126 / 255.0) },
            { "pl-teal",      new rgb(63  / 255.0 , 213 / 255.0 , 224 / 255.0) },
            { "pl-jasmine",   new rgb(244 / 255.0 , 228 / 255.0 , 126 / 255.0) },
        };
    }
}
