using System;
using System.IO;

using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Utils;

namespace SwUtils.MacroFeature
{
	class MacroFeatureMgr
	{
		/// <summary>
		/// CodeBase is a file URI, so Uri.LocalPath turns it into a file-system path. The trailing
		/// separator lets callers append a bare file name.
		/// </summary>
		private static string AssemblyFolder
		{
			get
			{
				return Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath) + Path.DirectorySeparatorChar;
			}
		}

		/// <summary>
		/// Inserts the feature.
		/// </summary>
		/// <param name="swApp">The sw app.</param>
		/// <param name="input">The input.</param>
		public static void InsertWeldingMacroFeature(SldWorks swApp, string input)
		{
			try
			{
				var assemblyFolder = AssemblyFolder;
				// The same bitmap is used for all three icon slots. The last slot is the hover
				// icon.
				var iconFiles = new string[3]
				{
					assemblyFolder + @"weld-icon.bmp",
					assemblyFolder + @"weld-icon.bmp",
					assemblyFolder + @"weld-icon.bmp" // for Hover
				};
				IModelDoc2 modelDoc = swApp.IActiveDoc2;
				// The names, IDs and values are parallel arrays and must have the same length.
				// "input" must match the name WeldingMacroFeature.Edit reads back with
				// GetStringByName.
				var paramNames = new string[] { "input" };
				var paramIDs = new int[] { 0 };
				var paramValues = new string[] { input };
				var bodies = new IBody2[] { };

				int options = 4;

				// ADDIN_ID links the new feature to the COM class whose Edit and Regenerate
				// callbacks run for it. "Welding" is the feature's base name.
				modelDoc.FeatureManager.InsertMacroFeature3("Welding", WeldingMacroFeature.ADDIN_ID, null, paramNames, paramIDs, paramValues, null, null, bodies, iconFiles, options);
			}
			catch(Exception e)
			{
				Log.Trace(e);
			}
		}

		/// <summary>
		/// Modifies the feature with a definition if needed.
		/// </summary>
		/// <param name="swApp">The sw app.</param>
		/// <param name="input">The input.</param>
		/// <param name="MacroFeature">The macro feature.</param>
		public static void ModifyWeldingMacroFeature(SldWorks swApp, string input, IFeature MacroFeature)
		{
			var macroFeatData = (IMacroFeatureData)MacroFeature.GetDefinition(); // From IFeature
			var paramNames = new string[] { "input" };
			var paramIDs = new int[] { 0 };
			var paramValues = new string[] { input };
			// The parameters are set on the definition object first. ModifyDefinition then commits
			// that object to the feature, so the order matters.
			macroFeatData.SetParameters(paramNames, paramIDs, paramValues);
			IModelDoc2 modelDoc = swApp.IActiveDoc2;
			MacroFeature.ModifyDefinition(macroFeatData, modelDoc, null);
		}

		/// <summary>
		/// Inserts the spot welding macro feature.
		/// </summary>
		/// <param name="swApp">The sw app.</param>
		/// <param name="sketchName">Name of the sketch.</param>
		/// <param name="sketchNameForSelection">The sketch name for selection of plugin.</param>
		public static void InsertSpotWeldingMacroFeature(SldWorks swApp, string sketchName, string sketchNameForSelection)
		{
			try
			{
				var assemblyFolder = AssemblyFolder;
				var iconFiles = new string[3]
				{
					assemblyFolder + @"spot-weld-icon.bmp",
					assemblyFolder + @"spot-weld-icon.bmp",
					assemblyFolder + @"spot-weld-icon.bmp" // for Hover
				};
				IModelDoc2 modelDoc = swApp.IActiveDoc2;
				// Both names must match the names SpotWeldingMacroFeature.Regenerate reads.
				var paramNames = new string[] { "sketchName", "sketchNameForSelection" };
				var paramIDs = new int[] { 0, 0 };
				var paramValues = new string[] { sketchName, sketchNameForSelection };
				var bodies = new IBody2[] { };

				int options = 4;

				modelDoc.FeatureManager.InsertMacroFeature3("SpotWelding", SpotWeldingMacroFeature.ADDIN_ID, null, paramNames, paramIDs, paramValues, null, null, bodies, iconFiles, options);
			}
			catch (Exception e)
			{
				// As with welding, errors are logged and swallowed.
				Log.Trace(e);
			}
		}

		/// <summary>
		/// Modifies the spot welding macro feature.
		/// </summary>
		/// <param name="swApp">The sw app.</param>
		/// <param name="sketchName">Name of the sketch.</param>
		/// <param name="sketchNameForSelection">The sketch name for selection of plugin.</param>
		/// <param name="MacroFeature">The macro feature.</param>
		public static void ModifySpotWeldingMacroFeature(SldWorks swApp, string sketchName, string sketchNameForSelection, IFeature MacroFeature)
		{
			// The definition is changed and recommitted in the same order as in
			// ModifyWeldingMacroFeature.
			var macroFeatData = (IMacroFeatureData)MacroFeature.GetDefinition(); // From IFeature
			var paramNames = new string[] { "sketchName", "sketchNameForSelection" };
			var paramIDs = new int[] { 0, 0 };
			var paramValues = new string[] { sketchName, sketchNameForSelection };
			macroFeatData.SetParameters(paramNames, paramIDs, paramValues);
			IModelDoc2 modelDoc = swApp.IActiveDoc2;
			MacroFeature.ModifyDefinition(macroFeatData, modelDoc, null);
		}
	}
}
