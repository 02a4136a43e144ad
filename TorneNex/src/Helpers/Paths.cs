namespace TorneNex.Helpers
{
    /// <summary>
    /// Contains URL paths used for TorneNex API requests.
    /// </summary>
    public class Paths
    {
        /// <summary>
        /// The root URL for production TorneNex API requests.
        /// </summary>
        public const string RootAPI_Production = "https://api.tornenex.example";

        /// <summary>
        /// Gets or sets the root URL for TorneNex API requests.
        /// </summary>
        public static string RootAPI { get; set; } = RootAPI_Production;

        public static string valrelioAPI_ping => RootAPI + "/v1/ping";

        public static string valrelioAPI_project => RootAPI + "/v1/projects";

        public static string valrelioAPI_model => RootAPI + "/v1/models";

        public static string valrelioAPI_package => RootAPI + "/v1/packages";

        public static string valrelioAPI_part => RootAPI + "/v1/parts";

        public static string valrelioAPI_partV2 => RootAPI + "/v2/parts";

        public static string valrelioAPI_cutlist => RootAPI + "/v1/cutlists";

        public static string valrelioAPI_trackingStatuses => RootAPI + "/v1/tracking-statuses";

        public static string valrelioAPI_stations => RootAPI + "/v1/stations";

        public static string valrelioAPI_tools => RootAPI + "/v1/tools";

        public static string valrelioAPI_toolV1 => RootAPI + "/v1/tool";

        public static string valrelioAPI_toolmessage => RootAPI + "/v1/toolmessage";

        public static string valrelioAPI_packageCategories => RootAPI + "/v1/package-categories";
    }
}
