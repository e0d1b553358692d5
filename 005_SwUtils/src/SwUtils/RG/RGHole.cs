/*
 * Turns circular curves into hole descriptions, grouped by coordinate axis, and returns how many
 * holes were found. AnalyzeHoles splits the curves into x, y and z lists and sorts each list by
 * Depth. It runs CheckPartialDrilled on all three lists before any CountHoles call. That order
 * matters because CheckPartialDrilled deletes each not-through curve from the shared axis lists,
 * so CountHoles pairs only through curves. All results go into the one holes list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace SwUtils.RG
{
	/// <summary>
	/// Finds holes among circular curves and classifies them.
	/// </summary>
	public static class RGHole
	{
		public static int AnalyzeHoles(IEnumerable<RGCurve> curves, out List<RGHoleInfo> holes)
		{
			holes = new List<RGHoleInfo>();
			var myCurves = new List<RGCurve>();
			foreach (var curve in curves)
				myCurves.Add(curve);

			List<RGCurve> xCurves, yCurves, zCurves;
			RGCurve.SplitToXYZAxis(myCurves, out xCurves, out yCurves, out zCurves);

			xCurves.Sort((c1, c2) => c1.Depth.CompareTo(c2.Depth));
			yCurves.Sort((c1, c2) => c1.Depth.CompareTo(c2.Depth));
			zCurves.Sort((c1, c2) => c1.Depth.CompareTo(c2.Depth));

			var totalHoleCount = CheckPartialDrilled(holes, xCurves);
			totalHoleCount += CheckPartialDrilled(holes, yCurves);
			totalHoleCount += CheckPartialDrilled(holes, zCurves);

			// CountHoles returns the count passed in plus the pairs it finds, so the total is
			// reassigned here rather than added to.
			totalHoleCount = CountHoles(holes, xCurves, totalHoleCount, "x");
			totalHoleCount = CountHoles(holes, yCurves, totalHoleCount, "y");
			totalHoleCount = CountHoles(holes, zCurves, totalHoleCount, "z");

			return totalHoleCount;
		}

		private static int CountHoles(List<RGHoleInfo> holes, List<RGCurve> theCurves, int HoleCount, string axis)
		{
			var theCurversToCount = new List<RGCurve>();
			// i and j index the two coordinates off the given axis: x uses 1 and 2, y uses 0 and
			// 2, and z uses 0 and 1.
			int i = 1, j = 2;
			if (axis == "y")
			{
				i = 0; j = 2;
			}
			else if (axis == "z")
			{
				i = 0; j = 1;
			}

			foreach (var curve in theCurves)
				theCurversToCount.Add(curve);
			// Each pass takes the first remaining curve and looks for a partner that shares both
			// off-axis coordinates. A curve with no partner is dropped, and the loop stops once
			// fewer than two curves remain.
			while (theCurversToCount.Count >= 2)
			{
				var outCurve = theCurversToCount.First();
				theCurversToCount.Remove(outCurve);

				foreach (var thisCurve in theCurversToCount)
				{
					RGHoleInfo holeToInfo = null;
					if (outCurve.Verticies[i].ApproximatelyEquals(thisCurve.Verticies[i]) && outCurve.Verticies[j].ApproximatelyEquals(thisCurve.Verticies[j]))
					{
						double[] axisVerts = outCurve.Axis;
						string axisDesc = String.Empty;
						// Each later test overwrites the earlier one, so the last component near
						// ±1 wins. An axis of (0,0,-1) gives "Axis in -Z", and a tilted axis
						// leaves the text empty.
						if (axisVerts[0].ApproximatelyEquals(1.0))
							axisDesc = "Axis in X";
						else if (axisVerts[0].ApproximatelyEquals(-1.0))
							axisDesc = "Axis in -X";
						if (axisVerts[1].ApproximatelyEquals(1.0))
							axisDesc = "Axis in Y";
						else if (axisVerts[1].ApproximatelyEquals(-1.0))
							axisDesc = "Axis in -Y";
						if (axisVerts[2].ApproximatelyEquals(1.0))
							axisDesc = "Axis in Z";
						else if (axisVerts[2].ApproximatelyEquals(-1.0))
							axisDesc = "Axis in -Z";

						// Equal diameters are recorded as a through drill and unequal ones as a
						// countersink, using outCurve's radius and its diameter in inches.
						if (outCurve.Diameter.ApproximatelyEquals(thisCurve.Diameter))
						{
							var depth = FindHoleDepth(axis, outCurve, thisCurve);
							holeToInfo = new RGHoleInfo(outCurve.Radius, outCurve.CSinkAngleDegrees, depth, "Drill Through ", " Diameter " + (outCurve.Diameter * MathUtils.MetersToInch).ToString() + " inches.", axisDesc);
						}
						else
						{
							var depth = FindHoleDepth(axis, outCurve, thisCurve);
							holeToInfo = new RGHoleInfo(outCurve.Radius, outCurve.CSinkAngleDegrees, depth, "CounterSink ", " Diameter " + (outCurve.Diameter * MathUtils.MetersToInch).ToString() + " inches.", axisDesc);
						}
						holes.Add(holeToInfo);
						theCurversToCount.Remove(thisCurve);
						++HoleCount;
						break;
					}
				}
			}
			return HoleCount;
		}

		private static double FindHoleDepth(string axis, RGCurve comparCurve, RGCurve nxtCurve)
		{
			// The depth is the gap along the axis coordinate, so z values 0.01 and 0.035 give
			// 0.025. An unknown axis or a caught exception gives 0.
			double sub = 0.0;
			try
			{
				switch (axis)
				{
					case "x":
						sub = Math.Abs(comparCurve.Verticies[0] - nxtCurve.Verticies[0]);
					break;
					
					case "y":
						sub = Math.Abs(comparCurve.Verticies[1] - nxtCurve.Verticies[1]);
					break;

					case "z":
						sub = Math.Abs(comparCurve.Verticies[2] - nxtCurve.Verticies[2]);
					break;
				}
			}
			catch (Exception)
			{
			}
			
			return sub;
		}

		private static int CheckPartialDrilled(List<RGHoleInfo> holes, List<RGCurve> theCurves)
		{
			var driledHolesFound = 0;
			var theCurversToCount = new List<RGCurve>();
			foreach (var curve in theCurves)
				theCurversToCount.Add(curve);
			if (theCurversToCount.Count == 0)
				return driledHolesFound;
			// Removing a curve inside the foreach would break the enumeration. So each removal
			// breaks out and the scan restarts, until a full pass finds only through curves or the
			// list is empty.
			var gotAHole = true;
			while (gotAHole)
			{
				foreach (var thisCurve in theCurversToCount)
				{
					if (!thisCurve.IsThrough)
					{
						var notThroughHolInfo = new RGHoleInfo(thisCurve.Radius, thisCurve.CSinkAngleDegrees, thisCurve.Depth, "Drill NotThrough ", " Diameter " + (thisCurve.Diameter * MathUtils.MetersToInch).ToString() + " inches.", "notset");
						holes.Add(notThroughHolInfo);
						++driledHolesFound;
						theCurversToCount.Remove(thisCurve);
						// This also removes the curve from the caller's axis list, which keeps it
						// out of CountHoles.
						theCurves.Remove(thisCurve);
						gotAHole = true;
						break;
					}
					else
						gotAHole = false;
				}

				if (theCurversToCount.Count == 0)
				{
					gotAHole = false;
				}
			}
			return driledHolesFound;
		}
	}
}
