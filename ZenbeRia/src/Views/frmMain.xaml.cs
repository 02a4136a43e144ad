/*
 * Main window: shows the model's assemblies in a grid grouped by level and sends its buttons to
 * the controllers. Loading, the populate button and closing the settings each reload the
 * assemblies. Each preview or export command first fills PS_JSON_Controller's static lists from
 * either the checked spools or the current Tekla selection, then calls the matching method. The
 * update button opens the update dialog only when a newer version is published.
 */
using DevExpress.Xpf.Core;
using FileLogger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Xml.Linq;
using Tekla.Structures.Model;
using ZenbeRia.Controllers;
using ZenbeRia.Models;
using ZenbeRia.Utilities;

namespace ZenbeRia.Views
{
    /// <summary>
    /// Interaction logic for frmMain.xaml: the model's spools, and the commands that export them.
    /// </summary>
    public partial class frmMain : ThemedWindow
    {
        /// <summary>
        /// The running assembly's version as text, used for the update comparison and passed to the
        /// settings and update dialogs.
        /// </summary>
        private static string SoftwareVersion => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public frmMain()
        {
            InitializeComponent();
            // The grid shows the controller's assemblies collection through a view that groups
            // rows by AssemblyLevel, not through a copy of it.
            ListCollectionView view = new ListCollectionView(AssemblyDataController.assemblies);
            view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(AssemblyData.AssemblyLevel)));
            grdSpools.ItemsSource = view;
        }

        private async void frmMain_Loaded(object sender, RoutedEventArgs e)
        {
            await AssemblyDataController.Initialize();
        }

        private async void btnPopulate_Click(object sender, RoutedEventArgs e)
        {
            await AssemblyDataController.Initialize();
        }

        private bool HasCheckedAssemblies()
        {
            // Replaces the controller's list on each call with the ids of the checked rows, so an
            // earlier choice never carries over; with none checked it warns and returns false.
            PS_JSON_Controller.selectedAssemblies = AssemblyDataController.assemblies.Where(x => x.Selected).Select(x => x.AssemblyId).ToList();
            if (PS_JSON_Controller.selectedAssemblies.Any())
            {
                return true;
            }
            ConfirmationViewUtility.DisplayConfirmationView("No spools are checked. Check the spools to use first.", MessageType.Warning);
            return false;
        }

        private bool HasSelectedElements()
        {
            // A fresh list each time, filled from what is selected in Tekla now, not from the
            // grid.
            PS_JSON_Controller.selectedElements = new List<ModelObject>();
            foreach (ModelObject modelObject in new Tekla.Structures.Model.UI.ModelObjectSelector().GetSelectedObjects())
            {
                PS_JSON_Controller.selectedElements.Add(modelObject);
            }
            if (PS_JSON_Controller.selectedElements.Any())
            {
                return true;
            }
            ConfirmationViewUtility.DisplayConfirmationView("Nothing is selected in Tekla Structures. Select the objects to use first.", MessageType.Warning);
            return false;
        }

        private void btnLocate_Click(object sender, RoutedEventArgs e)
        {
            // CurrentItem is the focused row, not the checked ones; anything other than an
            // AssemblyData, such as no row, falls through to the warning.
            if (grdSpools.CurrentItem is AssemblyData assembly)
            {
                AssemblyDataController.SetSelection(assembly.AssemblyId);
                return;
            }
            ConfirmationViewUtility.DisplayConfirmationView("No spool is chosen. Click the spool to locate first.", MessageType.Warning);
        }

        private void btnPreviewSpools_Click(object sender, RoutedEventArgs e)
        {
            if (HasCheckedAssemblies())
            {
                PS_JSON_Controller.PreviewCutFile_Assemblies();
            }
        }

        private void btnExportSpools_Click(object sender, RoutedEventArgs e)
        {
            if (HasCheckedAssemblies())
            {
                PS_JSON_Controller.ExportZenbeRia_Assemblies();
            }
        }

        private void btnPreviewSelection_Click(object sender, RoutedEventArgs e)
        {
            if (HasSelectedElements())
            {
                PS_JSON_Controller.PreviewCutFile_Selection();
            }
        }

        private void btnExportSelection_Click(object sender, RoutedEventArgs e)
        {
            if (HasSelectedElements())
            {
                PS_JSON_Controller.ExportZenbeRia_Selection();
            }
        }

        private async void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            SettingsController.ShowSettings(ConnectVersion.Tekla, SoftwareVersion);
            // Reloads the assemblies once ShowSettings returns, so the grid is rebuilt under the
            // current settings.
            await AssemblyDataController.Initialize();
        }

        private void btnSoftwareUpdate_Click(object sender, RoutedEventArgs e)
        {
            SoftwareUpdate update;
            try
            {
                XElement root = XDocument.Load(FenveRo.Helpers.Paths.psConnectTeklaUpdate_VersionFile).Root;
                update = new SoftwareUpdate
                {
                    SoftwareVersion = (string)root.Element(nameof(SoftwareUpdate.SoftwareVersion)),
                    ReleaseDate = (string)root.Element(nameof(SoftwareUpdate.ReleaseDate)),
                    ReleaseNotes = (string)root.Element(nameof(SoftwareUpdate.ReleaseNotes)),
                    DownloadLink = (string)root.Element(nameof(SoftwareUpdate.DownloadLink))
                };
                // Compared as Version objects, so 1.10 ranks above 1.9; a missing element gives
                // null, which the Version constructor rejects, landing in the catch.
                if (new Version(update.SoftwareVersion) <= new Version(SoftwareVersion))
                {
                    ConfirmationViewUtility.DisplayConfirmationView("ZenbeRia Connect is up to date: version " + SoftwareVersion + ".", MessageType.Success);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any failure in loading the file, reading it or parsing a version is logged and
                // shown, and the update dialog stays closed.
                TraceLog.Error("Software Update: " + ex.Message, ex);
                ConfirmationViewUtility.DisplayConfirmationView("The software update could not be checked: " + ex.Message, MessageType.Error);
                return;
            }

            // Reached only when the published version is newer; owned by this window, the dialog
            // stays in front of it.
            using (frmSoftwareUpdate frmSoftwareUpdate = new frmSoftwareUpdate(update, ConnectVersion.Tekla, SoftwareVersion))
            {
                frmSoftwareUpdate.Owner = this;
                frmSoftwareUpdate.ShowDialog();
            }
        }
    }
}
