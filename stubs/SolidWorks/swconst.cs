// Stand-in for SolidWorks.Interop.swconst: SolidWorks can't be had here. Only the enum members that 007, 014
// and 016 name. Values are the stand-in's own, except where the callers fix them: document types 1/2/3
// (016 sldFileType, 007 "GetType() != 3"), the custom property types (016 SetCusProp's comments) and the
// isometric view 7 (014 frmAll_Import).
namespace SolidWorks.Interop.swconst
{
    public enum swDocumentTypes_e { swDocPART = 1, swDocASSEMBLY = 2, swDocDRAWING = 3 }

    public enum swCustomInfoType_e
    {
        swCustomInfoUnknown = 0, swCustomInfoNumber = 3, swCustomInfoDouble = 5, swCustomInfoYesOrNo = 11,
        swCustomInfoText = 30, swCustomInfoDate = 64
    }

    public enum swComponentSuppressionState_e { swComponentSuppressed = 0, swComponentResolved = 1, swComponentFullyResolved = 2 }

    public enum swFeatureSuppressionAction_e { swSuppressFeature = 0, swUnSuppressFeature = 1 }

    public enum swInConfigurationOpts_e { swThisConfiguration = 1 }

    public enum swDimensionParamType_e { swDimensionParamTypeDoubleLinear = 1, swDimensionParamTypeDoubleAngular = 2, swDimensionParamTypeInteger = 3 }

    public enum swOpenDocOptions_e { swOpenDocOptions_Silent = 1, swOpenDocOptions_ViewOnly = 2 }

    public enum swRebuildOptions_e { swRebuildAll = 1, swForceRebuildAll = 2 }

    public enum swStandardViews_e { swIsometricView = 7 }

    public enum swSaveAsOptions_e { swSaveAsOptions_Copy = 2 }

    public enum swDwgPaperSizes_e
    {
        swDwgPaperA0size, swDwgPaperA1size, swDwgPaperA2size, swDwgPaperA3size, swDwgPaperA4size,
        swDwgPaperA4sizeVertical, swDwgPaperAsize, swDwgPaperAsizeVertical, swDwgPaperBsize, swDwgPaperCsize,
        swDwgPaperDsize, swDwgPaperEsize
    }

    public enum swBodyType_e { swSolidBody = 0 }

    public enum swBoundingBoxOptions_e { swBoundingBoxIncludeSketches = 1 }

    public enum swMateType_e { swMateCONCENTRIC = 1 }

    public enum swMateAlign_e { swMateAlignANTI_ALIGNED = 1 }

    public enum swUnitSystem_e { swUnitSystem_MMGS = 1 }

    public enum swUserPreferenceToggle_e { swViewTransitionAnimation = 1 }

    public enum swUserPreferenceStringValue_e { swDefaultTemplatePart = 1 }
}
