namespace SwUtils.MacroFeature
{
	using System;
	using System.Linq;
	using System.Runtime.InteropServices;
	using SolidWorks.Interop.sldworks;
	using SolidWorks.Interop.swconst;
	using SolidWorks.Interop.swpublished;
	using global::Utils;

	/// <summary>
	/// COM Visible Welding MacroFeature class.
	/// </summary>
	[Guid("690B0AF9-D18C-4049-9DBB-C75678A32CEF")]
	[ComVisible(true)]
	[ProgId("Rapid_SM.MacroFeature.WeldingMacroFeature")]
	public class WeldingMacroFeature : ISwComFeature
	{
		/// <summary>
		/// The add-in's ProgId must be specified, and therefore known, from
		/// outside the instance.
		/// </summary>
		internal const string ADDIN_ID = "Rapid_SM.MacroFeature.WeldingMacroFeature"; // Class CONSTANT

		/// <summary>
		/// The GUID that uniquely identifies the add-in.
		/// </summary>
		public static string Guid
		{
			get
			{
				// Wraps the type GUID in braces, e.g. "{690b0af9-d18c-4049-9dbb-c75678a32cef}".
				return "{" + typeof(WeldingMacroFeature).GUID.ToString() + "}";
			}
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
			// Always returns 0.
			return 0;
		}

		/// <summary>
		///   Presents the property manager page dialog and is executed after the
		// factory function of the macro feature allows editing. 
		/// </summary>
		/// <param name="app">ISldWorks.</param>
		/// <param name="modelDoc">IModelDoc2.</param>
		/// <param name="feature">IFeature.</param>
		public object Edit(object app, object modelDoc, object feature)
		{
			var swApp = app as SldWorks; // SolidWorks
			if (swApp == null)
				return false;
			// Clears the selection so that only the stored entities are selected when the page
			// opens. Select4 below appends.
			swApp.IActiveDoc2.ClearSelection();

			var macroFeature = feature as IFeature;
			string input;
			var definitionParameters = macroFeature.GetDefinition() as IMacroFeatureData;
			definitionParameters.GetStringByName("input", out input);
			// The stored "input" string holds a list. Each element is turned back into a
			// persistent-reference byte array.
			var inputArray = input.StringArrayFromString();
			foreach (var s in inputArray)
			{
				byte[] feaByBlobPID = s.PersistantIdFromString();
				var whichRefFound = 0;
				var referencedObject = swApp.IActiveDoc2.Extension.GetObjectByPersistReference3(feaByBlobPID, out whichRefFound);//referencedObject = is a IFeature
				// Only a status of 0 is used. Objects with any other status are skipped.
				if (whichRefFound == 0)
				{
					var entity = referencedObject as IEntity;
					// Resolved objects that are not entities are skipped.
					if (entity != null)
					{
						SelectData selData = swApp.IActiveDoc2.ISelectionManager.CreateSelectData();
						entity.Select4(true, selData);
					}
				}
			}
			
			SwUtils.UI.PMP.PageManager.ShowWelding_page(swApp, feature as IFeature);
			return true;
		}

		/// <summary>
		///  Regenerate callback of the macro feature.
		/// </summary>
		/// <param name="app">ISldWorks.</param>
		/// <param name="modelDoc">IModelDoc2.</param>
		/// <param name="feature">IFeature.</param>
		public object Regenerate(object app, object modelDoc, object feature)
		{
			// Does no geometry work and always reports success.
			return true;
		}
		#endregion
	}
}
