/*
 * Splits a file name into part name, revision and print description. A pattern keyed on the word
 * "rev" is tried first. If it fails, a second pattern takes the text after the first separator as
 * the revision. If both fail, the whole name becomes the part name. Each piece is then trimmed of
 * hyphens, spaces and underscores at both ends.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Utils
{
    public class QuoteItemFullName
    {
        public string Name { get; set; }
        public string Revision { get; set; }
        public string PrintDescription { get; set; }
    }

    public static class NameParser
    {
        private const string REV = "rev";
        private const string SEPARATOR = "[\\s_-]";
        private const string LETTER_NUMBER = "[\\p{Nd}\\p{L}]";
        private const string PART_NAME_GROUP = "PartName";
        private const string REVISION_SEPARATOR_GROUP = "RevisionSeparator";
        private const string REVISION_GROUP = "Revision";
        private const string PRINT_DESCRIPTION_GROUP = "PrintDescription";

        // The Rev regex.
        private static readonly Regex mRevRegex = new Regex(
                $"(?<{PART_NAME_GROUP}>^.+){SEPARATOR}{{0,1}}{REV}(?<{REVISION_SEPARATOR_GROUP}>{SEPARATOR}{{0,1}})(?<{REVISION_GROUP}>{LETTER_NUMBER}*){SEPARATOR}{{0,1}}(?<{PRINT_DESCRIPTION_GROUP}>.*$)",
                RegexOptions.IgnoreCase
            );

        // The no rev regex.
        private static readonly Regex mNoRevRegex = new Regex(
                $"(?<{PART_NAME_GROUP}>^.+?){SEPARATOR}+(?<{REVISION_GROUP}>{LETTER_NUMBER}+?){SEPARATOR}*(?<{PRINT_DESCRIPTION_GROUP}>.*?$)"
            );

        public static QuoteItemFullName ParseName(string fileName)
        {
            string partName = "";
            string revision = "";
            string printDescription = "";
            // Directory and extension are dropped first, so "parts/Bracket_rev_B_top.step" is
            // parsed as "Bracket_rev_B_top".
            fileName = Path.GetFileNameWithoutExtension(fileName);
            partName = fileName;

            // The greedy part-name group makes the last "rev" the split point, matched in any
            // case: "Bracket_rev_B_top" gives part "Bracket_", revision separator "_", revision
            // "B" and description "top".
            Match match = mRevRegex.Match(fileName);
            if (match.Success)
            {
                partName = match.Groups[PART_NAME_GROUP].Value;
                // A hyphen after rev, or a revision longer than four characters, is treated as
                // description text: "Part rev Assembly drawing" gives no revision and the
                // description "Assembly-drawing".
                if (match.Groups[REVISION_SEPARATOR_GROUP].Value == "-" || match.Groups[REVISION_GROUP].Length > 4)
                {
                    revision = "";
                    printDescription = match.Groups[REVISION_GROUP].Value + "-" + match.Groups[PRINT_DESCRIPTION_GROUP].Value;
                }
                else
                {
                    revision = match.Groups[REVISION_GROUP].Value;
                    printDescription = match.Groups[PRINT_DESCRIPTION_GROUP].Value;
                }
            }
            else
            {
                // Without rev, the part name stops at the first separator and the revision follows
                // it: "Bracket_B_top" gives "Bracket", "B" and "top"; a name with no separator
                // matches neither pattern.
                match = mNoRevRegex.Match(fileName);
                if (match.Success)
                {
                    partName = match.Groups[PART_NAME_GROUP].Value;
                    if (match.Groups[REVISION_GROUP].Length > 0)
                    {
                        revision = match.Groups[REVISION_GROUP].Value;
                        printDescription = match.Groups[PRINT_DESCRIPTION_GROUP].Value;
                    }
                    else
                    {
                        revision = match.Groups[PRINT_DESCRIPTION_GROUP].Value;
                    }
                }
            }
            
            // Trim the parts with the characters -, ' ', and _.
            partName = partName.Trim(new[] { '-', ' ', '_' });
            revision = revision.Trim(new[] { '-', ' ', '_' });
            printDescription = printDescription.Trim(new[] { '-', ' ', '_' });

            return new QuoteItemFullName
            {
                Name = partName,
                Revision = revision,
                PrintDescription = printDescription
            };
        }
    }
}
