/*
 * Pulls part data from the cloud and writes it into the user properties of Tekla model objects.
 * CloudDataSync shows the project picker and reports the outcome; SyncProjectParts does the work,
 * matching each cloud part to a model object by the GUID in its CADImportID and applying the cloud
 * data maps from the settings before one commit at the end.
 */
using FenveRo;
using FenveRo.Models;
using FileLogger;
using System;
using System.Linq;
using Tekla.Structures;
using Tekla.Structures.Model;
using ZenbeRia.Controllers;
using ZenbeRia.Views;

namespace ZenbeRia.Utilities
{
    internal static class ModelDataSyncUtility
    {
        /// <summary>
        /// Update Linked Data: the user picks the cloud account and project, and the status of that
        /// project's parts is written into the model.
        /// </summary>
        internal static void CloudDataSync()
        {
            using (frmCloudSync frmCloudSync = new frmCloudSync())
            {
                frmCloudSync.ShowDialog();
                // DialogResult is nullable, so both a cancel and a close without a result end here
                // without reading the cloud.
                if (frmCloudSync.DialogResult != true)
                {
                    return;
                }

                int count = SyncProjectParts(frmCloudSync.ProjectId, SettingsController.GetPSConnectEncryptionKey(), out string message);
                // SyncProjectParts signals a failed read with -1 and the message it got back; zero
                // is still a success.
                if (count < 0)
                {
                    ConfirmationViewUtility.DisplayConfirmationView("ZenbeRia Cloud: " + message, MessageType.Error);
                    return;
                }
                ConfirmationViewUtility.DisplayConfirmationView(count.ToString() + " part(s) updated from ZenbeRia Cloud", MessageType.Success);
            }
        }

        /// <summary>
        /// Writes each cloud data map's field of the project's parts into the user property it names,
        /// on the model object whose GUID is the part's CADImportID. Returns how many objects were
        /// updated, or -1 where the parts could not be read.
        /// </summary>
        internal static int SyncProjectParts(int projectId, string appKey, out string message)
        {
            TraceLog.Info("ZenbeRia Cloud: Sync Project " + projectId);
            CloudProjectPart[] parts = CloudController.GetCloudProjectParts(projectId, 0, SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, appKey, out message);
            if (parts == null)
            {
                return -1;
            }

            int count = 0;
            foreach (CloudProjectPart part in parts)
            {
                // Parts with no GUID in CADImportID, such as an empty or null one, are skipped and
                // not counted.
                if (!Guid.TryParse(part.CADImportID, out Guid guid))
                {
                    continue;
                }

                // A GUID with no matching object in the open model is skipped too.
                ModelObject modelObject = Program.model.SelectModelObject(new Identifier(guid.ToString()));
                if (modelObject == null)
                {
                    continue;
                }

                foreach (var map in SettingsController.psSettings.cloudDataMaps.Where(x => !string.IsNullOrEmpty(x.Project_Property)))
                {
                    // Only these four cloud field names are written; a map naming any other field
                    // sets nothing, yet the object is still modified and counted.
                    switch (map.Cloud_Property)
                    {
                        case "Complete":
                            modelObject.SetUserProperty(map.Project_Property, part.complete);
                            break;
                        case "Status":
                            modelObject.SetUserProperty(map.Project_Property, part.status ?? string.Empty);
                            break;
                        case "Comment":
                            modelObject.SetUserProperty(map.Project_Property, part.comment ?? string.Empty);
                            break;
                        case "LastUpdated":
                            // Stored as text in year-month-day, 24-hour form, so the values sort
                            // correctly as text.
                            modelObject.SetUserProperty(map.Project_Property, part.lastupdated.ToString("yyyy-MM-dd HH:mm:ss"));
                            break;
                    }
                }
                modelObject.Modify();
                count++;
            }

            // Runs once after the loop, even when no object was updated.
            Program.model.CommitChanges();
            TraceLog.Info("ZenbeRia Cloud: Synced Parts: " + count);
            return count;
        }
    }
}
