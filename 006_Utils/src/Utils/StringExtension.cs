/*
 * String helpers for natural sorting, path prefix and suffix handling, case-insensitive lookup,
 * version and phone number parsing, and splitting camel case into words. The Make* methods share
 * one rule: with value true they add a missing prefix or suffix once, and with value false they
 * strip every repeated copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Utils
{
    public static class StringUtils
    {
        public class NaturalStringComparer : IComparer<string>
        {
            private static readonly Regex _re = new Regex(@"(?<=\D)(?=\d)|(?<=\d)(?=\D)", RegexOptions.Compiled);

            public int Compare(string x, string y)
            {
                x = x.ToLower();
                y = y.ToLower();
                // If the shorter lowercased string is a prefix of the longer one, the shorter
                // sorts first, so "part" comes before "part2".
                if (string.Compare(x, 0, y, 0, Math.Min(x.Length, y.Length)) == 0)
                {
                    if (x.Length == y.Length) return 0;
                    if (x.Length < y.Length) return -1;
                    return 1;
                }
                // Strings are cut where digits meet non-digits, so "file10" becomes "file" and
                // "10"; numeric chunks compare as numbers, which puts "file9" before "file10".
                var a = _re.Split(x);
                var b = _re.Split(y);
                int i = 0;
                while (i < a.Length && i < b.Length)
                {
                    int r = PartCompare(a[i], b[i]);
                    if (r != 0) return r;
                    i++;
                }
                return a.Length.CompareTo(b.Length);
            }

            private static int PartCompare(string x, string y)
            {
                int a, b;
                // If the two chunks do not both parse as int, including digit runs beyond int
                // range, they fall back to culture-sensitive string comparison.
                if (int.TryParse(x, out a) && int.TryParse(y, out b))
                    return a.CompareTo(b);
                else
                    return x.CompareTo(y);
            }
        }

        private const string REV_TAG = " rev ";

        public static string MakeStartWith(this string source, string start, bool value = true)
        {
            // "//a".MakeStartWith("/", false) strips twice and returns "a"; this prefix test is
            // culture-sensitive, while MakeEndWith uses ordinal comparison.
            if (value)
            {
                if (source.StartsWith(start))
                    return source;

                return start + source;
            }
            else
                while (source.StartsWith(start))
                    source = source.Substring(start.Length, source.Length - start.Length);

            return source;
        }

        public static string MakeStartWithSeparator(this string source, bool value = true)
        {
            // DirectorySeparatorChar is the platform separator, a backslash on Windows; the Web
            // variants use AltDirectorySeparatorChar, a forward slash there.
            return source.MakeStartWith("" + System.IO.Path.DirectorySeparatorChar, value);
        }

        public static string MakeStartWithWebSeparator(this string source, bool value = true)
        {
            return source.MakeStartWith("" + System.IO.Path.AltDirectorySeparatorChar, value);
        }

        public static string MakeEndWith(this string source, string ending, bool value = true, bool caseSensitive = true)
        {
            StringComparison comparisonType = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            if (value)
            {
                if (source.EndsWith(ending, comparisonType))
                    return source;

                return source + ending;
            }
            else
                while (source.EndsWith(ending, comparisonType))
                    source = source.Substring(0, source.Length - ending.Length);

            return source;
        }

        public static string MakeEndWithSeparator(this string source, bool value = true)
        {
            return source.MakeEndWith("" + System.IO.Path.DirectorySeparatorChar, value);
        }

        public static string MakeEndWithWebSeparator(this string source, bool value = true)
        {
            return source.MakeEndWith("" + System.IO.Path.AltDirectorySeparatorChar, value);
        }

        public static bool ContainsIgnoreCase(this IEnumerable<string> array, string value)
        {
            return array.Any(c => c.ToLower() == value.ToLower());
        }



        public static string InstantFormat(this string str, params object[] param)
        {
            return string.Format(str, param);
        }


        public static string ParseQuoteItemPartName(ref string partName, ref string printDescription)
        {

            string revision = string.Empty;
            string fileName = null;

            if (!string.IsNullOrEmpty(partName))
                fileName = System.IO.Path.GetFileNameWithoutExtension(partName);

            //set model name
            if (!string.IsNullOrEmpty(fileName))
                partName = fileName;

            return revision;
        }

        public static Version GetSWVersionFromString(string revision)
        {
            // Hyphens are removed before parsing, so "2.0-1" becomes "2.01" and yields Version
            // 2.1; Version needs two to four dot-separated numbers and throws otherwise.
            revision = revision.Replace("-", "");

            Version version = new Version(revision);
            return version;
        }

        public static string formatPhoneNumber(string phoneNum, string phoneFormat)
        {
            if (phoneFormat == "")
            {
                phoneFormat = "(###) ###-####";
            }

            Regex regex = new Regex("[^\\d]");
            phoneNum = regex.Replace(phoneNum, "");

            if (phoneNum.Length > 0)
            {
                // Working right to left, as many '#' as there are digits become '0' placeholders:
                // the ten digits "5551234567" give "(555) 123-4567", while seven digits leave the
                // area-code marks empty and give "() 123-4567".
                phoneFormat = new Regex("#", RegexOptions.RightToLeft).Replace(phoneFormat, "0", phoneNum.Length);
                phoneNum = Convert.ToInt64(phoneNum).ToString(phoneFormat);
            }
            return phoneNum;
        }

        public static string ConverCamelCaseToReadableText(string str)
        {
            // The first pass splits before a capital that is followed by a lowercase letter, and
            // the second splits after a lowercase letter: "ParseXMLFile" becomes "ParseXML File",
            // then "Parse XML File".
            return Regex.Replace(Regex.Replace(str, @"(\P{Ll})(\P{Ll}\p{Ll})", "$1 $2"), @"(\p{Ll})(\P{Ll})", "$1 $2");
        }
    }
}
