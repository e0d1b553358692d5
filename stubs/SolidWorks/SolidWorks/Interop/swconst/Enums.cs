// Stand-in for SolidWorks.Interop.swconst (SolidWorks constants): only the enums and members this project uses.
// Values are those SolidWorks documents; names SolidWorks does not document (the project uses them) get values of their own.
namespace SolidWorks.Interop.swconst
{
    public enum swActivateDocError_e { swGenericActivateError = 1, swDocNeedsRebuildWarning = 2 }
    public enum swAddControlOptions_e { swControlOptions_Visible = 1, swControlOptions_Enabled = 2 }
    public enum swAddGroupBoxOptions_e { swGroupBoxOptions_Visible = 4, swGroupBoxOptions_Expanded = 8 }
    public enum swBodyOperationError_e { swBodyOperationNoError = 0, swBodyOperationEmptyResult = 100 }
    public enum swBodyOperationType_e { SWBODYINTERSECT = 15901, SWBODYCUT = 15902 }
    public enum swBodyType_e { swAllBodies = -1, swSolidBody = 0, swSheetBody = 1 }
    /// <summary>
    /// Only the circle code is named here, while SolidWorks also names 3001 in this enum as
    /// LINE_TYPE; the line geometry reports 3001 as a bare number.
    /// </summary>
    public enum swCurveTypes_e { CIRCLE_TYPE = 3002 }
    public enum swDocumentTypes_e { swDocNONE = 0, swDocPART = 1, swDocASSEMBLY = 2 }
    public enum swFeatureError_e { swFeatureErrorNoError = 0 }
    public enum swHemType_e { swHemTypeClosed = 1 }
    public enum swInConfigurationOpts_e { swThisConfiguration = 1 }
    public enum swMoveRollbackBarTo_e { swMoveRollbackBarToAfterFeature = 4 }
    public enum swPersistReferencedObjectStates_e { swPersistReferencedObject_Ok = 0 }
    public enum swPropertyManagerPageCloseReasons_e { swPropertyManagerPageClose_Okay = 1, swPropertyManagerPageClose_Cancel = 2, swPropertyManagerPageClose_ParentClosed = 3, swPropertyManagerPageClose_UserEscape = 5 }
    public enum swPropertyManagerPageControlLeftAlign_e { swControlAlign_LeftEdge = 1 }
    public enum swPropertyManagerPageControlType_e { swControlType_Selectionbox = 9 }
    public enum swPropertyManagerPageMessageExpanded_e { swMessageBoxExpand = 1 }
    public enum swPropertyManagerPageMessageVisibility_e { swMessageBoxVisible = 3 }
    public enum swPropertyManagerPageOptions_e
    {
        swPropertyManagerOptions_OkayButton = 1, swPropertyManagerOptions_CancelButton = 2, swPropertyManagerOptions_LockedPage = 4
    }
    public enum swPropertyManagerPageSelectionboxStyle_e { swSelectionboxStyle_Default = 0 }
    public enum swPropertyManagerPageStatus_e { swPropertyManagerPage_Okay = 0 }
    public enum swSaveAsOptions_e
    {
        swSaveAsOptions_Silent = 1, swSaveAsOptions_Copy = 2, swSaveAsOptions_SaveReferenced = 4, swSaveAsOptions_AvoidRebuildOnSave = 8
    }
    public enum swSaveAsVersion_e { swSaveAsCurrentVersion = 0 }
    public enum swSelectOption_e { swSelectOptionDefault = 0 }
    public enum swSelectType_e { swSelEDGES = 1, swSelFACES = 2, swSelSKETCHSEGS = 10, swSelEXTSKETCHSEGS = 24 }
    public enum swStandardViews_e { swIsometricView = 7 }
    /// <summary>
    /// The codes match SolidWorks's own surface type values, but SolidWorks names these members
    /// PLANE_TYPE, CYLINDER_TYPE, CONE_TYPE and so on, so only the numbers carry over.
    /// </summary>
    public enum swSurfaceTypes_e
    {
        swPlaneType = 4001, swCylinder = 4002, swCone = 4003, swSphere = 4004, swTorus = 4005,
        swBSurface = 4006, swBlendSurface = 4007, swOffsetSurface = 4008, swExtrudedSurface = 4009, swRevolvedSurface = 4010
    }
    public enum swTempBodySelectOptions_e { swTempBodySelectOptionNone = 0 }
    public enum swTessellationMatchType_e { swTessellationNoMatch = 0 }

    // Hole Wizard hole types under the names this project uses (model files name them; only distinctness matters).
    public enum swWzdHoleTypes_e
    {
        swWizardHoleCounterBore, swWizardHoleStraightCounterBore, swWizardHoleCounterDrill, swWizardHoleCBoreLegacy,
        swWizardHoleCSLegacy, swWizardHoleTapered, swWizardHoleHole, swWizardHoleLegacy, swWizardHoleSimple,
        swWizardHoleTaperedLegacy, swWizardHoleJis, swWizardHoleTaperTap, swWizardHoleTap, swWizardHoleCounterBoreTap,
        swWizardHoleStraightCounterBoreTap, swWizardHoleCounterDrillTap, swWizardHoleCBoreTapLegacy, swWizardHoleCSTapLegacy,
        swWizardHoleLegacyTap, swWizardHoleTaperedLegacyTap, swWizardHoleJisTap, swWizardHoleTimeInserts,
        swWizardHoleCounterSink, swWizardHoleCounterSinkTap, swWizardHoleCSinkLegacy, swWizardHoleCSinkTapLegacy,
        swWizardHoleSpecialCounterBore, swWizardHole_PAP_CBORE, swWizardHoleSpecialCounterSink, swWizardHole_PAP_CSINK,
        swWizardHoleSpecialCounterDrill, swWizardHole_PAS_CBORE, swWizardHole_PAS_CSINK, swWizardHole_MS_CBORE,
        swWizardHole_PAS_CDRILL, swWizardHole_MS_CSINK, swWizardHole_MS_CDRILL, swWizardHoleCustom_PAS_CSINK,
        swWizardHoleCustom_MS_CSINK, swWizardHole_PAP_PTAP, swWizardHole_MS_PTAP, swWizardHole_MS_PTAPL1,
        swWizardHole_MS_PTAPL2, swWizardHole_PAP_CTAP, swWizardHole_PAS_CDRILLTAP, swWizardHole_PAS_CTAP,
        swWizardHole_MS_CTAP, swWizardHole_PAP_CDRILLL1TAP, swWizardHole_PAP_CDRILLL2TAP, swWizardHole_PAS_CDRILLL1TAP,
        swWizardHole_PAS_CDRILLL2TAP, swWizardHole_MS_CDRILLL1TAP, swWizardHole_MS_CDRILLL2TAP, swWizardHole_MS_CTAPL1,
        swWizardHole_MS_CTAPL2
    }
}
