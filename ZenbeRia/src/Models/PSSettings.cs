/*
 * Holds every user setting as one flat object of lists, switches, numbers and texts; each member
 * starts at a usable default, so a fresh instance needs no setup before use.
 */
using SydaNo;
using System.Collections.Generic;

namespace ZenbeRia.Models
{
    /// <summary>
    /// The user's settings, stored as one JSON line in Settings.txt by SettingsController.
    /// </summary>
    public class PSSettings
    {
        /// <summary>
        /// Each list starts empty rather than null, so code such as the cloud sync can filter it
        /// straight away.
        /// </summary>
        public List<DataMap> dataMaps { get; set; } = new List<DataMap>();
        public List<DataFilter> dataFilters { get; set; } = new List<DataFilter>();
        public List<StrutRule> strutRules { get; set; } = new List<StrutRule>();
        public List<EndCondition> endConditions { get; set; } = new List<EndCondition>();
        public List<CloudDataMap> cloudDataMaps { get; set; } = new List<CloudDataMap>();
        public List<BranchKeyword> branchKeywords { get; set; } = new List<BranchKeyword>();
        public List<TeeKeyword> teeKeywords { get; set; } = new List<TeeKeyword>();

        public double dockScale { get; set; } = 1;
        /// <summary>
        /// Kept as the name of an Enum_Color_Theme member, starting at "Light", not as the enum
        /// itself.
        /// </summary>
        public string colorTheme { get; set; } = Enum_Color_Theme.Light.ToString();

        /// <summary>
        /// Empty until set; the cloud sync passes the email and password with each request for a
        /// project's parts.
        /// </summary>
        public string cloudEmail { get; set; } = string.Empty;
        public string cloudPassword { get; set; } = string.Empty;
        public string gtpAPIKey { get; set; } = string.Empty;

        public bool captureWeldData { get; set; }
        public bool captureFittingData { get; set; }
        public bool captureBendData { get; set; }
        public bool captureSpoolSheets { get; set; }
        public bool limitToCurrentView { get; set; }
        public bool customGrouping { get; set; }
        public string customParameter { get; set; } = string.Empty;

        /// <summary>
        /// Each length comes with its own unit, both starting at inches whatever units the model
        /// uses.
        /// </summary>
        public bool roundUpHangerLengths { get; set; }
        public double hangerRodLengths { get; set; }
        public enum_Units hangerRodLengthsUnits { get; set; } = enum_Units.Inches;
        public double hangerStrutLengths { get; set; }
        public enum_Units hangerStrutLengthsUnits { get; set; } = enum_Units.Inches;
        public string strutLengthFormula { get; set; } = string.Empty;

        /// <summary>
        /// The last cloud and upload choices, empty or zero until the user makes one.
        /// </summary>
        public string selectedCloudAccount { get; set; } = string.Empty;
        public string selectedCloudProject { get; set; } = string.Empty;
        public int selectedUploadTab { get; set; }
        public string selectedGTPProject { get; set; } = string.Empty;
        public string selectedGTPModel { get; set; } = string.Empty;
        public string selectedGTPPackageCategory { get; set; } = string.Empty;
        public string selectedGTPPackageName { get; set; } = string.Empty;
        public string selectedGTPPackageNumber { get; set; } = string.Empty;
    }
}
