using FileLogger;

namespace TorneNex.Helpers
{
    /// <summary>
    /// The request helper of the ZenbeRia Cloud client, with the log that the TorneNex requests write to.
    /// </summary>
    public class ApiRequestHelper : FenveRo.Helpers.ApiRequestHelper
    {
        /// <summary>
        /// Gets or sets the log that StratusController hands on.
        /// </summary>
        public static FileLog FileLogger { get; set; }
    }
}
