/*
 * Maps each sheet-metal part issue to a nine-value color array, so callers can get one issue's
 * color or the whole set. GetIssueColor starts from a fresh template, copies the red, green and
 * blue of a named entry in color_utils.pl_colors into the first three slots, and keeps the other
 * six fixed. GetAllIssueColors calls it once per issue in enum order, so list positions match enum
 * values.
 */
using SolidWorks.Interop.sldworks;
using System.Collections.Generic;

namespace SwUtils
{
    public class PartIssueHelper
    {
        /// <summary>
        /// Values run from 0 and go up by one, so each issue can serve as a list index and the loop
        /// in GetAllIssueColors can step through them with ++.
        /// </summary>
        public enum part_issues
        {
            min_hole_diameter = 0,
            sheet_metal_features,
            lofted_bends,
            form_tooling,
            swept_flange,
            open_hems_and_bend,
            jog_feature,
            thickness_uniform,
            cross_break,
            holes_near_bends,
            single_body,
            circular_bends,
            gussets,
            /// <summary>
            /// Not an issue but the count of the members above it, 13 here; new issues must go
            /// before it so they fall inside the loop range and the count stays correct.
            /// </summary>
            num_issues
        };

        /// <summary>
        /// Returns one array per issue, 13 in all, at the index of its enum value; for example
        /// jog_feature has value 6, so element 6 holds its color even though its case is listed
        /// last in the switch.
        /// </summary>
        public static List<double[]> GetAllIssueColors()
        {
            var retval = new List<double[]>();
            // The upper bound excludes num_issues, so the default color never appears in the list.
            for (var i = part_issues.min_hole_diameter; i < part_issues.num_issues; i++)
            {
                retval.Add(GetIssueColor(i));
            }
            return retval;
        }

        /// <summary>
        /// Builds new arrays on every call, so a caller may change the returned array without
        /// changing what later calls return.
        /// </summary>
        public static double[] GetIssueColor(part_issues issue)
        {
            // Used only when no case matches, that is for num_issues or a value cast from an
            // integer outside the defined members; its slots after the first three differ from
            // issue_color.
            var default_color = new double[] { 0.8, 0.8, 0.93, 1.0, 0.3, 0.5, 0.4, 0.8, 0.0 };
            // Template for every listed issue: only slots 0 to 2 are overwritten below, so all
            // issue colors share slots 3 to 8.
            var issue_color   = new double[] { 0.8, 0.8, 0.93, 1.0, 0.95, 0.95, 0.95, 0.0, 0.95 };
            // Each of the 13 issues has its own case with a distinct palette key, so the order of
            // the cases does not matter.
            switch (issue)
            {
                case part_issues.min_hole_diameter:
                    issue_color[0] = color_utils.pl_colors["pl-blue"].r;
                    issue_color[1] = color_utils.pl_colors["pl-blue"].g;
                    issue_color[2] = color_utils.pl_colors["pl-blue"].b;
                    return issue_color;
                case part_issues.sheet_metal_features:
                    issue_color[0] = color_utils.pl_colors["pl-orange"].r;
                    issue_color[1] = color_utils.pl_colors["pl-orange"].g;
                    issue_color[2] = color_utils.pl_colors["pl-orange"].b;
                    return issue_color;
                case part_issues.lofted_bends:
                    issue_color[0] = color_utils.pl_colors["pl-green"].r;
                    issue_color[1] = color_utils.pl_colors["pl-green"].g;
                    issue_color[2] = color_utils.pl_colors["pl-green"].b;
                    return issue_color;
                case part_issues.form_tooling:
                    issue_color[0] = color_utils.pl_colors["pl-lt-yellow"].r;
                    issue_color[1] = color_utils.pl_colors["pl-lt-yellow"].g;
                    issue_color[2] = color_utils.pl_colors["pl-lt-yellow"].b;
                    return issue_color;
                case part_issues.swept_flange:
                    issue_color[0] = color_utils.pl_colors["pl-red"].r;
                    issue_color[1] = color_utils.pl_colors["pl-red"].g;
                    issue_color[2] = color_utils.pl_colors["pl-red"].b;
                    return issue_color;
                case part_issues.open_hems_and_bend:
                    issue_color[0] = color_utils.pl_colors["pl-dk-blue"].r;
                    issue_color[1] = color_utils.pl_colors["pl-dk-blue"].g;
                    issue_color[2] = color_utils.pl_colors["pl-dk-blue"].b;
                    return issue_color;
                case part_issues.thickness_uniform:
                    issue_color[0] = color_utils.pl_colors["pl-yellow"].r;
                    issue_color[1] = color_utils.pl_colors["pl-yellow"].g;
                    issue_color[2] = color_utils.pl_colors["pl-yellow"].b;
                    return issue_color;
                case part_issues.cross_break:
                    issue_color[0] = color_utils.pl_colors["pl-teal"].r;
                    issue_color[1] = color_utils.pl_colors["pl-teal"].g;
                    issue_color[2] = color_utils.pl_colors["pl-teal"].b;
                    return issue_color;
                case part_issues.holes_near_bends:
                    issue_color[0] = color_utils.pl_colors["pl-deep-blue"].r;
                    issue_color[1] = color_utils.pl_colors["pl-deep-blue"].g;
                    issue_color[2] = color_utils.pl_colors["pl-deep-blue"].b;
                    return issue_color;
                case part_issues.single_body:
                    issue_color[0] = color_utils.pl_colors["pl-grn-yellow"].r;
                    issue_color[1] = color_utils.pl_colors["pl-grn-yellow"].g;
                    issue_color[2] = color_utils.pl_colors["pl-grn-yellow"].b;
                    return issue_color;
                case part_issues.circular_bends:
                    issue_color[0] = color_utils.pl_colors["pl-dk-green"].r;
                    issue_color[1] = color_utils.pl_colors["pl-dk-green"].g;
                    issue_color[2] = color_utils.pl_colors["pl-dk-green"].b;
                    return issue_color;
                case part_issues.gussets:
                    issue_color[0] = color_utils.pl_colors["pl-med-blue"].r;
                    issue_color[1] = color_utils.pl_colors["pl-med-blue"].g;
                    issue_color[2] = color_utils.pl_colors["pl-med-blue"].b;
                    return issue_color;
                case part_issues.jog_feature:
                    issue_color[0] = color_utils.pl_colors["pl-lt-green"].r;
                    issue_color[1] = color_utils.pl_colors["pl-lt-green"].g;
                    issue_color[2] = color_utils.pl_colors["pl-lt-green"].b;
                    return issue_color;
                // A new issue added to the enum without a case here gets default_color, including
                // in GetAllIssueColors.
                default:
                    return default_color;
            }
        }
    }
}
