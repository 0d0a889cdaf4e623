namespace SiteLinker
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class SiteLinkerResources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal SiteLinkerResources()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    var manager = new System.Resources.ResourceManager("SiteLinker.SiteLinkerResources", typeof(SiteLinkerResources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string CancelImportWhenInvalidSurface { get { return ResourceManager.GetString("CancelImportWhenInvalidSurface", resourceCulture); } }
        internal static string ClearPreview { get { return ResourceManager.GetString("ClearPreview", resourceCulture); } }
        internal static string ConvertToCivil3D { get { return ResourceManager.GetString("ConvertToCivil3D", resourceCulture); } }
        internal static string CreatePreview { get { return ResourceManager.GetString("CreatePreview", resourceCulture); } }
        internal static string DCErrorHelp { get { return ResourceManager.GetString("DCErrorHelp", resourceCulture); } }
        internal static string DCErrorInstruction { get { return ResourceManager.GetString("DCErrorInstruction", resourceCulture); } }
        internal static string DeleteDependentElement { get { return ResourceManager.GetString("DeleteDependentElement", resourceCulture); } }
        internal static string Existing { get { return ResourceManager.GetString("Existing", resourceCulture); } }
        internal static string GenerateToposolidByFixInvalidSurface { get { return ResourceManager.GetString("GenerateToposolidByFixInvalidSurface", resourceCulture); } }
        internal static string ImportGeometryNotVisible { get { return ResourceManager.GetString("ImportGeometryNotVisible", resourceCulture); } }
        internal static string ImportGeometryNotVisibleExpandContent { get { return ResourceManager.GetString("ImportGeometryNotVisibleExpandContent", resourceCulture); } }
        internal static string ImportGeometryNotVisibleMessage { get { return ResourceManager.GetString("ImportGeometryNotVisibleMessage", resourceCulture); } }
        internal static string InvalidSurefaceToGenerateToposolidContent { get { return ResourceManager.GetString("InvalidSurefaceToGenerateToposolidContent", resourceCulture); } }
        internal static string InvalidSurefaceToGenerateToposolidInstruction { get { return ResourceManager.GetString("InvalidSurefaceToGenerateToposolidInstruction", resourceCulture); } }
        internal static string InvalidSurfaceContent { get { return ResourceManager.GetString("InvalidSurfaceContent", resourceCulture); } }
        internal static string InvalidSurfaceHideExpand { get { return ResourceManager.GetString("InvalidSurfaceHideExpand", resourceCulture); } }
        internal static string InvalidSurfaceInstruction { get { return ResourceManager.GetString("InvalidSurfaceInstruction", resourceCulture); } }
        internal static string InvalidSurfaceShowExpand { get { return ResourceManager.GetString("InvalidSurfaceShowExpand", resourceCulture); } }
        internal static string InvalidUnit { get { return ResourceManager.GetString("InvalidUnit", resourceCulture); } }
        internal static string InvalidUnitCancelLinking { get { return ResourceManager.GetString("InvalidUnitCancelLinking", resourceCulture); } }
        internal static string InvalidUnitCancelLinking2 { get { return ResourceManager.GetString("InvalidUnitCancelLinking2", resourceCulture); } }
        internal static string InvalidUnitKeepLinking { get { return ResourceManager.GetString("InvalidUnitKeepLinking", resourceCulture); } }
        internal static string InvalidUnitKeepLinking2 { get { return ResourceManager.GetString("InvalidUnitKeepLinking2", resourceCulture); } }
        internal static string InvalidXML20MilesInstruction { get { return ResourceManager.GetString("InvalidXML20MilesInstruction", resourceCulture); } }
        internal static string InvalidXMLContent { get { return ResourceManager.GetString("InvalidXMLContent", resourceCulture); } }
        internal static string InvalidXMLInstruction { get { return ResourceManager.GetString("InvalidXMLInstruction", resourceCulture); } }
        internal static string Label_NoPreview { get { return ResourceManager.GetString("Label_NoPreview", resourceCulture); } }
        internal static string Label_PreviewTemplate { get { return ResourceManager.GetString("Label_PreviewTemplate", resourceCulture); } }
        internal static string LinkTopography { get { return ResourceManager.GetString("LinkTopography", resourceCulture); } }
        internal static string LinkTopographyAccuracy { get { return ResourceManager.GetString("LinkTopographyAccuracy", resourceCulture); } }
        internal static string LinkTopographyAccuracyDoNotShowMeChkBoxTxt { get { return ResourceManager.GetString("LinkTopographyAccuracyDoNotShowMeChkBoxTxt", resourceCulture); } }
        internal static string LinkTopographyAccuracyInstruction { get { return ResourceManager.GetString("LinkTopographyAccuracyInstruction", resourceCulture); } }
        internal static string LinkTopographyAccuracyTaskDialogHelpText { get { return ResourceManager.GetString("LinkTopographyAccuracyTaskDialogHelpText", resourceCulture); } }
        internal static string NotApplicable { get { return ResourceManager.GetString("NotApplicable", resourceCulture); } }
        internal static string NoValidRefPointInstruction { get { return ResourceManager.GetString("NoValidRefPointInstruction", resourceCulture); } }
        internal static string NoValidSurfaceInstruction { get { return ResourceManager.GetString("NoValidSurfaceInstruction", resourceCulture); } }
        internal static string PathTooLongContent { get { return ResourceManager.GetString("PathTooLongContent", resourceCulture); } }
        internal static string PathTooLongInstruction { get { return ResourceManager.GetString("PathTooLongInstruction", resourceCulture); } }
        internal static string PoinsOnlyPostedWarning { get { return ResourceManager.GetString("PoinsOnlyPostedWarning", resourceCulture); } }
        internal static string PreviewStatusOff { get { return ResourceManager.GetString("PreviewStatusOff", resourceCulture); } }
        internal static string PreviewStatusOn { get { return ResourceManager.GetString("PreviewStatusOn", resourceCulture); } }
        internal static string RemovedSurfacesDuringReload { get { return ResourceManager.GetString("RemovedSurfacesDuringReload", resourceCulture); } }
        internal static string SaveDialogFilter { get { return ResourceManager.GetString("SaveDialogFilter", resourceCulture); } }
        internal static string ServerDescription { get { return ResourceManager.GetString("ServerDescription", resourceCulture); } }
        internal static string ServerName { get { return ResourceManager.GetString("ServerName", resourceCulture); } }
        internal static string TooManyTrianglesToUseLinkTopoAccuracyContent { get { return ResourceManager.GetString("TooManyTrianglesToUseLinkTopoAccuracyContent", resourceCulture); } }
        internal static string TooManyTrianglesToUseLinkTopoAccuracyInstruction { get { return ResourceManager.GetString("TooManyTrianglesToUseLinkTopoAccuracyInstruction", resourceCulture); } }
        internal static string UnknownErrorHelp { get { return ResourceManager.GetString("UnknownErrorHelp", resourceCulture); } }
        internal static string UnknownErrorInstruction { get { return ResourceManager.GetString("UnknownErrorInstruction", resourceCulture); } }
    }
}
