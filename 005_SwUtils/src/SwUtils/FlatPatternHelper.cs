/*
 * Flattens or re-forms a sheet-metal part by unsuppressing or suppressing one flat-pattern
 * feature, then puts the part back as it was. The constructor first moves the rollback bar to just
 * after that feature if it is rolled back, and remembers the earlier position. Flatten and Form
 * both go through the Supressed setter, which acts on the part and the top document alike. Reset,
 * also run by Dispose, restores the recorded state and position, so the helper fits a using block.
 */
using System;
using System.Diagnostics;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Utils;

namespace SwUtils
{
    class FlatPatternHelper : IDisposable
    {
        /// <summary>
        /// Passed to IIsSuppressed2 as the configuration option; 1 is swThisConfiguration, so only
        /// the active configuration is asked.
        /// </summary>
        private const int THIS_CONFIGURATION = 1;

        private string mInitialRollBackPosition;

        private bool mInitialState;

        //If true - feature is suppressed and vice versa
        private bool Supressed { //NB seems like state only shows properly on currently active configuration
            get {
                string configNames = "";
                return mFlatPattern.IIsSuppressed2(THIS_CONFIGURATION, 0, ref configNames);
            } set {
                // EditSuppress2 and EditUnsuppress2 act on the current selection, so the feature
                // is selected first, replacing any earlier selection.
                mFlatPattern.Select2(false, (int)swSelectOption_e.swSelectOptionDefault);
                
                if (value)
                {
                    mPartDocument.EditSuppress2();
                    mTopDocument.EditSuppress2();
                }
                else
                {
                    mPartDocument.EditUnsuppress2();
                    mTopDocument.EditUnsuppress2();
                }

                mPartDocument.EditRebuild3();
                mTopDocument.EditRebuild3();
            }
        }

        private IModelDoc2 mPartDocument;
        private IModelDoc2 mTopDocument;
        private IFeature mFlatPattern;

        public FlatPatternHelper(IFeature flatPattern, IModelDoc2 partDoc, IModelDoc2 topDoc)
        {
            if(partDoc == null)
                throw new ArgumentException("FlatPatternHelper::CTOR document cannot be null");

            mPartDocument = partDoc;
            mTopDocument = topDoc;

            mFlatPattern = flatPattern;

            if (flatPattern.IsRolledBack())
            {
                // >> Collapse will not work if some features are rolled back. Roll to the end and come back later
                int ii = 0;
                IFeature feat;

                // Walks features from the end, where index 0 is the last one, while they are
                // rolled back. It stops at the last feature still active, which marks where the
                // bar was, or at null when none is left.
                while ((feat = partDoc.FeatureByPositionReverse(ii++) as IFeature) != null && feat.IsRolledBack()) { }

                if (feat != null)
                {
                    mInitialRollBackPosition = feat.Name;  
                }    
                else
                {
                    Log.Trace("Unable to detect rollback position"); 
                }    

                partDoc.FeatureManager.EditRollback((int)swMoveRollbackBarTo_e.swMoveRollbackBarToAfterFeature, flatPattern.Name);
            }

            // Read after the rollback move, so Reset returns the feature to the state it had when
            // active.
            mInitialState = Supressed;
            // <<
        }

        public void Flatten()
        {
            Supressed = false;
        }

        public void Form()
        {
            Supressed = true;
        }

        public void Reset()
        {
            Supressed = mInitialState;
            
            // Stays null when the feature was not rolled back or no earlier position was found,
            // and then the bar is left where it is.
            if (mInitialRollBackPosition != null)
            {
                mPartDocument.FeatureManager.EditRollback((int)swMoveRollbackBarTo_e.swMoveRollbackBarToAfterFeature, mInitialRollBackPosition);
            }
        }

        public void Dispose()
        {
            Reset();
        }
    }
}
