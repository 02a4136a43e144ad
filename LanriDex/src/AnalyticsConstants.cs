/*
 * Holds the fixed text labels for usage events as constants, so each place that reports an event
 * can share one spelling. The values are plain phrases with spaces, and the text, not the member
 * name, is the label itself.
 */
namespace LanriDex
{
    /// <summary>
    /// Neither the class nor its members are public, so the labels are visible only inside this
    /// assembly; being const, each value is fixed at compile time.
    /// </summary>
    class AnalyticsConstants
    {
        /// <summary>
        /// Dialog labels end in "Dialog Opened", but some member names drop that suffix, as
        /// FilterCutPlan and VariableStockLength do, so search by value rather than by name.
        /// </summary>
        internal const string AddCutPartDialogOpened = "Add Cut Part Dialog Opened";
        internal const string AddDefectDialogOpened = "Add Defect Dialog Opened";
        internal const string ApplicationOpened = "Application Opened";
        /// <summary>
        /// The value adds "Stock" to what the member name says.
        /// </summary>
        internal const string AutoMeasure = "AutoMeasure Stock";
        internal const string EditCutPartDialogOpened = "Edit Cut Part Dialog Opened";
        internal const string FilterCutPlan = "Filter Cut Plan Dialog Opened";
        internal const string VariableStockLength = "Variable Stock Length Dialog Opened";
        internal const string ImportDialogOpened = "Import Dialog Opened";
        /// <summary>
        /// Import labels share the "Import from " prefix followed by the source; ImportFromTorneNex
        /// carries a source name in its value that differs from its member name.
        /// </summary>
        internal const string ImportFromCSV = "Import from CSV";
        internal const string ImportFromTorneNex = "Import from STRATUS";
        internal const string ImportFromeVolve = "Import from eVolve";
        internal const string ImportFromMSuite = "Import from MSuite";
        internal const string ImportFromBuildCentrix = "Import from BuildCentrix";
        internal const string ImportFromPCF = "Import from PCF";
        internal const string ImportFromZenbeRiaCloud = "Import from ZenbeRia Cloud";
        internal const string ImportFromSysQue = "Import from SysQue";
        internal const string ImportFromVictaulicTools = "Import from Victaulic Tools";
        internal const string ImportFromAcornSpoolFab = "Import from Acorn/SpoolFab";
        internal const string ImportFromSpoolgen = "Import from Intergraph Spoolgen";
        /// <summary>
        /// Both labels describe sending a cut list out and begin with "Send Cut List to ".
        /// </summary>
        internal const string CutListToRazorGageAutoList = "Send Cut List to RazorGage AutoList";
        internal const string CutListToPMICSV = "Send Cut List to PMI CSV";
        internal const string LoadStock = "Load Stock";
        internal const string MarkItemAsCut = "Mark Item as Cut";
        internal const string MaterialDrop = "Material Drop";
        internal const string PartCut = "Part Cut";
        /// <summary>
        /// The three priority labels form one family: up, down and cleared.
        /// </summary>
        internal const string PriorityCleared = "Priority Cleared";
        internal const string PriorityDown = "Priority Down";
        internal const string PriorityUp = "Priority Up";
        internal const string PrintCutPlan = "Print Cut Plan";
        internal const string PrintingZPLLabel = "Printing ZPL Label";
        internal const string RemoveCutPart = "Remove Cut Part";
        internal const string SettingsDialogOpened = "Settings Dialog Opened";
        internal const string NewCutPlan = "New Cut Plan";
        internal const string CombineCutPlans = "Combine Cut Plans";
        internal const string RenameCutPlan = "Rename Cut Plan";
        internal const string DeleteCutPlan = "Delete Cut Plan";
        /// <summary>
        /// Each export and preview action has a Partner twin whose value is the same text with
        /// "Partner " in front.
        /// </summary>
        internal const string ExportSelection = "Export Selection";
        internal const string ExportSpools = "Export Spools";
        internal const string PartnerExportSelection = "Partner Export Selection";
        internal const string PartnerExportSpools = "Partner Export Spools";
        internal const string LocateElements = "Locate Elements";
        internal const string PopulateSpools = "Populate Spools";
        internal const string PreviewSelection = "Preview Selection";
        internal const string PreviewSpools = "Preview Spools";
        internal const string PartnerPreviewSelection = "Partner Preview Selection";
        internal const string PartnerPreviewSpools = "Partner Preview Spools";
        internal const string UploadToZenbeRiaCloud = "Upload to ZenbeRia Cloud";
        internal const string ShowZenbeRiaCloudProjectSummary = "Show ZenbeRia Cloud Project Summary";
        internal const string SoftwareUpdateOpened = "Software Update Dialog Opened";
    }
}
