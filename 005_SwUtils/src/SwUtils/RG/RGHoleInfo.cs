/*
 * Holds one hole's measurements and three description strings, all read-only after construction.
 * Diameter is derived from the stored radius, and the diameter-to-depth ratio is computed once in
 * the constructor.
 */
using System;

namespace SwUtils.RG
{
	public class RGHoleInfo
	{
		private double _radius;
		private double _angle;
		private double _depth;
		private double _diameterToDepthRatio;
		private string _dimensionDescription;
		private string _orientationDescription;
		private string _axisDescription;
		public double Diameter
		{
			get
			{
				// The diameter is derived from the radius each time it is read.
				return _radius * 2;
			}
		}
		public double Angle
		{
			get
			{
				return _angle;
			}
		}
		public double Depth
		{
			get
			{
				return _depth;
			}
		}
		public double DiameterToDepthRatio
		{
			get
			{
				return _diameterToDepthRatio;
			}
		}
		public string Dimension
		{
			get
			{
				return _dimensionDescription;
			}
		}
		public string Orientation
		{
			get
			{
				return _orientationDescription;
			}
		}
		public string Axis
		{
			get
			{
				return _axisDescription;
			}
		}

		/// <summary>
		/// Creates an empty hole with zero measurements and empty texts.
		/// </summary>
		public RGHoleInfo()
		{
			_radius = 0;
			_angle = 0;
			_depth = 0;
			_diameterToDepthRatio = 0;
			_dimensionDescription = String.Empty;
			_orientationDescription = String.Empty;
			_axisDescription = String.Empty;
		}

		public RGHoleInfo(double radius, double angle, double depth, string dimensionDescription, string orientationDescription, string axisDescription)
		{
			_radius = radius;
			_angle = angle;
			_depth = depth;
			_dimensionDescription = dimensionDescription;
			_orientationDescription = orientationDescription;
			_axisDescription = axisDescription;
			// The ratio is set only for a positive depth and stays 0 otherwise. For example,
			// radius 0.005 and depth 0.02 give 0.01 / 0.02 = 0.5.
			if (depth > 0)
				_diameterToDepthRatio = (radius * 2d) / depth;
		}
	}
}
