using FileLogger;
using System;
using System.IO;

namespace ZenbeRia.Helpers
{
    public static class LocalPaths
    {
        /// <summary>
        /// The ZenbeRia folder in the user's documents: settings and the files sent to the cloud.
        /// </summary>
        public static string psDocuments { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), LogValues.Paths.ZenbeRiaFolderName);
    }
}
