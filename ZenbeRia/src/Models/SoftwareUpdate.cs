namespace ZenbeRia.Models
{
    /// <summary>
    /// The latest release, as the version file on the portal describes it.
    /// </summary>
    public class SoftwareUpdate
    {
        public string SoftwareVersion { get; set; }
        public string ReleaseDate { get; set; }
        public string ReleaseNotes { get; set; }
        public string DownloadLink { get; set; }
    }
}
