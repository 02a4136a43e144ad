/*
 * Wraps each TorneNex controller call in Task.Run so the dialogs can await it without blocking
 * their UI thread; each call passes the given APP key and the app id from GetTorneNexAppId. An
 * exception thrown by a controller call surfaces where the task is awaited.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorneNex;
using TorneNex.Models;

namespace ZenbeRia.Utilities
{
    /// <summary>
    /// The TorneNex calls the settings and the upload dialogs await, made with the APP key the
    /// settings hold and the app id that TorneNex gives this program.
    /// </summary>
    internal static class TorneNexAPIUtility
    {
        /// <summary>
        /// Returns one fixed text, so every request made through this class names the same app.
        /// </summary>
        internal static string GetTorneNexAppId()
        {
            return "YOUR_TORNENEX_APP_ID";
        }

        internal static Task<bool> CheckAppKey(string appKey)
        {
            return Task.Run(() => StratusController.CheckConnection(appKey, GetTorneNexAppId()));
        }

        internal static Task<List<StratusProject>> GetProjects(string appKey)
        {
            return Task.Run(() => StratusController.GetStratusProjects(appKey, GetTorneNexAppId()));
        }

        internal static Task<List<StratusPackageCategory>> GetPackageCategories(string appKey)
        {
            return Task.Run(() => StratusController.GetPackageCategories(appKey, GetTorneNexAppId()));
        }

        /// <summary>
        /// Models are asked for by project id and packages by model id, so a project must be chosen
        /// before its models, and a model before its packages.
        /// </summary>
        internal static Task<List<StratusModel>> GetModels(string appKey, string projectId)
        {
            return Task.Run(() => StratusController.GetStratusModels(appKey, GetTorneNexAppId(), projectId));
        }

        internal static Task<List<StratusPackage>> GetPackages(string appKey, string modelId, string whereClause)
        {
            return Task.Run(() => StratusController.GetStratusPackages(appKey, GetTorneNexAppId(), modelId, whereClause));
        }

        internal static Task<string> CreatePackage(string appKey, string modelId, string packageName, string packageNumber, string categoryId)
        {
            return Task.Run(() => StratusController.CreateStratusPackage(appKey, GetTorneNexAppId(), modelId, packageName, packageNumber, categoryId));
        }

        /// <summary>
        /// The attachment needs a package id, so a package must exist before a file can be attached
        /// to it.
        /// </summary>
        internal static Task<StratusPackageAttachment> CreatePackageAttachment(string appKey, string packageId, string filePath)
        {
            return Task.Run(() => StratusController.CreateStratusPackageAttachment(appKey, GetTorneNexAppId(), packageId, filePath));
        }
    }
}
