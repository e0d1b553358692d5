/*
 * Snapshots the visible documents open at construction. Dispose closes any visible document not in
 * that snapshot and then reactivates the document that was active when Dispose began, if closing
 * changed it. Errors are only logged, so the object fits a using block around code that opens
 * documents.
 */
using System.Collections.Generic;
using System.Linq;

namespace SwUtils {
	public class OpenDocumentsHelper : System.IDisposable {
		
		private global::SolidWorks.Interop.sldworks.ISldWorks mSwApp;
		private IEnumerable<global::SolidWorks.Interop.sldworks.IModelDoc2> mOpenDocuments;

		public OpenDocumentsHelper(global::SolidWorks.Interop.sldworks.ISldWorks swApp) {
			mSwApp = swApp;
			// ToArray fixes the snapshot; a document whose visibility check throws is logged and
			// left out, so it can be closed later if it is visible by then.
			mOpenDocuments = getCurrentlyOpenDocs ()
				.Where (doc => {
					try {
						return doc.Visible;
					} catch (System.Exception ex) {
						global::Utils.Log.Trace ("failed get visibility for doc");
						global::Utils.Log.Trace (ex);
						return false;
					}
				})
				.ToArray();
		}

		private IEnumerable<global::SolidWorks.Interop.sldworks.IModelDoc2> getCurrentlyOpenDocs() {
			// GetDocuments may return null when nothing is open; the non-null path calls it again
			// and filters out null entries.
			if (mSwApp.GetDocuments () == null) {
				return new global::SolidWorks.Interop.sldworks.IModelDoc2[]{ };
			} else {
				return (mSwApp.GetDocuments () as object[]).Cast<global::SolidWorks.Interop.sldworks.IModelDoc2> ()
					.Where (doc => doc != null);
			}
		}


		#region IDisposable implementation

		public void Dispose () {
			try {
				// Captured before closing, so the comparison below can detect that the active
				// document changed.
				var currentActiveDoc = mSwApp.IActiveDoc2;
				foreach (var doc in getCurrentlyOpenDocs()) {
					// Documents are closed by path name; hidden documents are never closed.
					if (doc.Visible && !mOpenDocuments.Contains (doc)) {
						mSwApp.CloseDoc (doc.GetPathName ());
					}
				}
				int errors = 0;
				// A null or closed active document makes this step throw, and the catch below only
				// logs the failure.
				if (currentActiveDoc != mSwApp.IActiveDoc2) {
					mSwApp.IActivateDoc3 (currentActiveDoc.GetPathName (), true, ref errors);
				}
            }
            catch (System.Exception ex) {
				global::Utils.Log.Trace ("Failed to close up documents");
				global::Utils.Log.Trace (ex);
            }

        }

		#endregion
		
	}
}
