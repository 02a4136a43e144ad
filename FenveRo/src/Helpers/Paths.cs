namespace FenveRo.Helpers
{
    /// <summary>
    /// Contains URL paths used for API requests and other services.
    /// </summary>
    public class Paths
    {
        /// <summary>
        /// The root URL for development environment API requests.
        /// </summary>
        public const string RootAPI_Development = "https://portal-dev.example";

        /// <summary>
        /// The root URL for staging environment API requests.
        /// </summary>
        public const string RootAPI_Staging = "https://portal-staging.example";

        /// <summary>
        /// The root URL for production environment API requests.
        /// </summary>
        public const string RootAPI_Production = "https://portal.example";

        /// <summary>
        /// Gets or sets the root URL for API requests.
        /// </summary>
        public static string RootAPI { get; set; } = RootAPI_Production;

        /// <summary>
        /// Contact form
        /// </summary>
        public const string psContactForm = RootAPI_Production + "/contact-us/";

        /// <summary>
        /// Gets the root API Documentation path.
        /// </summary>
        public static string psAPI_Documentation => RootAPI + "/rest/v1/swagger";

        /// <summary>
        /// Gets the account page path.
        /// </summary>
        public const string psAccountPage = RootAPI_Production + "/account/";

        /// <summary>
        /// Gets the relative path to projects for API requests.
        /// </summary>
        public static string psAPI_Project => RootAPI + "/rest/v1/api/project";

        /// <summary>
        /// Gets the relative path to statuses for API requests.
        /// </summary>
        public static string psAPI_Status => RootAPI + "/rest/v1/api/status";

        /// <summary>
        /// Gets the relative path to machines for API requests.
        /// </summary>
        public static string psAPI_Machine => RootAPI + "/rest/v1/api/machine";

        /// <summary>
        /// Gets the relative path to cut files for API requests.
        /// </summary>
        public static string psAPI_CutFile => RootAPI + "/rest/v1/api/cutfile";

        /// <summary>
        /// Gets the relative path to project parts for API requests.
        /// </summary>
        public static string psAPI_ProjectPart => RootAPI + "/rest/v1/api/projectpart";

        /// <summary>
        /// Gets the relative path to project files for API requests.
        /// </summary>
        public static string psAPI_ProjectFile => RootAPI + "/rest/v1/api/projectfile";

        /// <summary>
        /// Gets the relative path to assigned parts for API requests.
        /// </summary>
        public static string psAPI_AssignedPart => RootAPI + "/rest/v1/api/assignedpart";

        /// <summary>
        /// Gets the relative path to authentication for API requests.
        /// </summary>
        public static string psAPI_Auth => RootAPI + "/rest/v1/api/token";

        /// <summary>
        /// Gets the relative path to account for API requests.
        /// </summary>
        public static string psAPI_Account => RootAPI + "/rest/v1/api/account";

        /// <summary>
        /// The relative path to PSDownloads page.
        /// </summary>
        public const string psDownloadsPage = RootAPI_Production + "/account/downloads";

        /// <summary>
        /// The relative path of the version file for PSLyte updates.
        /// </summary>
        public const string psLyteUpdate_VersionFile = RootAPI_Production + "/ps_lyte_version.xml";

        /// <summary>
        /// The relative path of the version file for PSLyteSM updates.
        /// </summary>
        public const string psLyteSMUpdate_VersionFile = RootAPI_Production + "/ps_lytesm_version.xml";

        /// <summary>
        /// The version file for Revit updates.
        /// </summary>
        public const string psConnectRevitUpdate_VersionFile = RootAPI_Production + "/ps_connect_revit_version.xml";

        /// <summary>
        /// The user guide for Revit.
        /// </summary>
        public const string psConnectRevit_UserGuide = RootAPI_Production + "/wp-content/uploads/ps_connect_revit_user_guide.pdf";

        /// <summary>
        /// The version file for AutoCAD updates.
        /// </summary>
        public const string psConnectAutoCADUpdate_VersionFile = RootAPI_Production + "/ps_connect_autocad_version.xml";

        /// <summary>
        /// The user guide for AutoCAD.
        /// </summary>
        public const string psConnectAutoCAD_UserGuide = RootAPI_Production + "/wp-content/uploads/ps_connect_autocad_user_guide.pdf";

        /// <summary>
        /// The version file for Inventor updates.
        /// </summary>
        public const string psConnectInventorUpdate_VersionFile = RootAPI_Production + "/ps_connect_inventor_version.xml";

        /// <summary>
        /// The user guide for Inventor.
        /// </summary>
        public const string psConnectInventor_UserGuide = RootAPI_Production + "/wp-content/uploads/ps_connect_inventor_user_guide.pdf";

        /// <summary>
        /// The version file for Standalone updates.
        /// </summary>
        public const string psConnectStandaloneUpdate_VersionFile = RootAPI_Production + "/ps_connect_standalone_version.xml";

        /// <summary>
        /// The user guide for Standalone.
        /// </summary>
        public const string psConnectStandalone_UserGuide = RootAPI_Production + "/wp-content/uploads/ps_connect_cloudinator_user_guide.pdf";

        /// <summary>
        /// The version file for SDS2 updates.
        /// </summary>
        public const string psConnectSDS2Update_VersionFile = RootAPI_Production + "/ps_connect_sds2_version.xml";

        /// <summary>
        /// The user guide for SDS2.
        /// </summary>
        public const string psConnectSDS2_UserGuide = RootAPI_Production + "/wp-content/uploads/ps_connect_sds2_user_guide.pdf";
        
        /// <summary>
        /// The version file for Tekla updates.
        /// </summary>
        public const string psConnectTeklaUpdate_VersionFile = RootAPI_Production + "/ps_connect_tekla_version.xml";

        /// <summary>
        /// The user guide for Tekla.
        /// </summary>
        public const string psConnectTekla_UserGuide = RootAPI_Production + "/wp-content/uploads/2025/03/ps_connect_tekla_user_guide_rev01.pdf";

        /// <summary>
        /// User agreement
        /// </summary>
        public const string psEULA = "https://files.example/ugd/eula.pdf";
    }
}
