using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace SwUtils.MacroFeature
{
	using SolidWorks.Interop.sldworks;
	using SolidWorks.Interop.swconst;
	using SolidWorks.Interop.swpublished;
	using global::Utils;

	/// <summary>
	/// COM Visible SpotWeldingMacroFeature class.
	/// </summary>
	[Guid("CF433E50-0A8D-4428-9C0F-90972C7690F7")]
	[ComVisible(true)]
	[ProgId("Rapid_SM.MacroFeature.SpotWeldingMacroFeature")]
	public class SpotWeldingMacroFeature : ISwComFeature
	{
		// The add-in's ProgId must be specified, and therefore known, from
		// outside the instance.
		internal const string ADDIN_ID = "Rapid_SM.MacroFeature.SpotWeldingMacroFeature";

		/// <summary>
		/// The add-in class's registered globally unique ID (GUID).
		/// </summary>
		/// <value>The global ID (GID).</value>
		public static string Guid
		{
			get
			{
				// Wraps the type GUID in braces, e.g. "{cf433e50-0a8d-4428-9c0f-90972c7690f7}".
				return "{" + typeof(SpotWeldingMacroFeature).GUID.ToString() + "}";
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SpotWeldingMacroFeature" /> class.
		/// </summary>
		public SpotWeldingMacroFeature()
		{
			// Logs the assembly location every time the host creates an instance.
			Log.Trace(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
		}

		#region ISwComFeature Members
		/// <summary>
		/// Determines whether something is security.
		/// </summary>
		/// <param name="app">The app.</param>
		/// <param name="modelDoc">The model document.</param>
		/// <param name="feature">The feature.</param>
		/// <returns></returns>
		public object Security(object app, object modelDoc, object feature)
		{
			// Always returns 0, whatever feature is passed.
			return 0;
		}

		/// <summary>
		///  Executed after the factory function of the macro feature allows editing.
		/// </summary>
		/// <param name="app">ISldWorks.</param>
		/// <param name="modelDoc">IModelDoc2.</param>
		/// <param name="feature">IFeature.</param>
		public object Edit(object app, object modelDoc, object feature)
		{
			// Returns false without showing the page when app is not a SldWorks instance.
			var swApp = app as SldWorks; // SolidWorks
			if (swApp == null)
				return false;

			// Runs only when no feature is passed and a sketch is open. InsertSketch2(true)
			// toggles out of that sketch before the page is shown.
			if (swApp.IActiveDoc2.SketchManager.ActiveSketch != null && feature == null)
			{
				swApp.IActiveDoc2.InsertSketch2(true);
			}
			var macroFeature = feature as IFeature;
			var modelDoc2 = modelDoc as IModelDoc2;
			if (macroFeature != null)
			{
				// On edit, the first sub-feature, the absorbed sketch, is selected and opened for
				// editing. modelDoc2 is used without a null check.
				macroFeature.IGetFirstSubFeature().Select2(false, -1);
				modelDoc2.EditSketch();
			}
			SwUtils.UI.PMP.PageManager.ShowSpotWelding_page(swApp, feature as IFeature);
			return true;
		}

		/// <summary>
		/// Execute the macro feature's Regenerate callback.
		/// </summary>
		/// <param name="app">ISldWorks.</param>
		/// <param name="modelDoc">IModelDoc2.</param>
		/// <param name="feature">IFeature.</param>
		public object Regenerate(object app, object modelDoc, object feature)
		{
			var macroFeature = feature as IFeature;
			var modelDoc2 = modelDoc as IModelDoc2;
			var macroFeatureData = macroFeature.GetDefinition() as IMacroFeatureData;

			string sketchName;
			macroFeatureData.GetStringByName("sketchName", out sketchName);

			string sketchNameForSelection;
			macroFeatureData.GetStringByName("sketchNameForSelection", out sketchNameForSelection);

			// The sketch is absorbed only once. Later regenerations find the existing sub-feature
			// and leave it alone.
			var subFeature = macroFeature.IGetFirstSubFeature();
			if (subFeature == null)
			{
				// The sketch is selected by name and type string, then read back as the first
				// selected object.
				modelDoc2.Extension.SelectByID2(sketchName, sketchNameForSelection, 0, 0, 0, false, -1, null, 0);
				subFeature = modelDoc2.ISelectionManager.GetSelectedObject6(1, -1) as IFeature;
				macroFeature.MakeSubFeature(subFeature as Feature);
			}

			// Reports success on every path.
			return true;
		}
		#endregion
	}
}
