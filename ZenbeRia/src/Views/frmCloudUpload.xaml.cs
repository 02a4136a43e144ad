/*
 * A WPF dialog that takes a finished cut job and uploads it to one of two services, picked by tab:
 * the ZenbeRia Cloud or TorneNex. On open it loads cloud accounts if a sign-in token exists, and
 * loads TorneNex projects and package categories if an API key is stored. Choosing an item in one
 * combo box loads the list for the next: account leads to projects, and TorneNex project leads to
 * models, then packages. The OK handler checks the inputs and creates any needed project or
 * package, then sends the parts, files and cut lists. It saves the chosen options to the shared
 * settings so the next dialog opens with them.
 */
using DevExpress.Xpf.Core;
using FileLogger;
using TorneNex.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SydaNo;
using FenveRo;
using FenveRo.Models;
using ZenbeRia.Controllers;
using ZenbeRia.Helpers;
using ZenbeRia.Models;
using ZenbeRia.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using ComboBox = System.Windows.Controls.ComboBox;

namespace ZenbeRia.Views
{
    /// <summary>
    /// Interaction logic for frmCloudUpload.xaml
    /// </summary>
    public partial class frmCloudUpload : ThemedWindow, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised through NotifyPropertyChanged so bindings in the XAML refresh when ToolsEnabled
        /// changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Bound from the XAML, since DataContext is the window itself; LockForm and UnlockForm
        /// turn it off and on around long operations so the inputs cannot change mid-upload.
        /// </summary>
        public bool ToolsEnabled
        {
            get => _ToolsEnabled;
            set
            {
                if (_ToolsEnabled != value)
                {
                    _ToolsEnabled = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Set by Dispose(bool) on its first call so later calls do nothing.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Filled by PopulateAccounts; GetAccountId finds the chosen account by rebuilding each
        /// item's display string, so this list and the combo items must stay in the same format.
        /// </summary>
        List<CloudAccount> accounts = new List<CloudAccount>();
        /// <summary>
        /// Filled by PopulateProjects for the chosen account; GetProjectId matches against it by
        /// display string.
        /// </summary>
        List<CloudProject> projects = new List<CloudProject>();

        /// <summary>
        /// The finished cut file text, sent as the cutfile's filedata on the cloud tab.
        /// </summary>
        String _output = string.Empty;

        /// <summary>
        /// The caller's list, held by reference rather than copied; OK escapes part_data on these
        /// same objects.
        /// </summary>
        private List<CloudProjectPart> _cloudProjectParts = new List<CloudProjectPart>();
        /// <summary>
        /// Each part's ImportedFrom path is attached as a source file on both tabs: on the cloud
        /// tab only if the file exists, on the TorneNex tab for every entry.
        /// </summary>
        private List<PS_JSON_Part> _cloudProjectFiles = new List<PS_JSON_Part>();
        /// <summary>
        /// Used only on the TorneNex tab; each cut list's metadata is stamped with project, model
        /// and package ids before it is written to disk.
        /// </summary>
        private List<SeparatedCutList> _separatedCutLists = new List<SeparatedCutList>();

        /// <summary>
        /// Passed with the saved email and password to every CloudController call.
        /// </summary>
        private string _appKey = string.Empty;

        /// <summary>
        /// These four lists hold the last TorneNex results; the handlers find the chosen item by
        /// exact name match, so names must be unique to pick the intended entry.
        /// </summary>
        private List<StratusProject> gtpProjects = new List<StratusProject>();
        private List<StratusModel> gtpModels = new List<StratusModel>();
        private List<StratusPackage> gtpPackages = new List<StratusPackage>();
        private List<StratusPackageCategory> gtpPackageCategories = new List<StratusPackageCategory>();

        private bool _ToolsEnabled = true;

        /// <summary>
        /// Guards the one-time, in-place escaping of part_data in btnOK_Click.
        /// </summary>
        private bool _partDataEscaped;

        #region Constructor
        /// <summary>
        /// The settings live in the static SettingsController, so the saved tab and selections can
        /// be restored here before any data arrives.
        /// </summary>
        public frmCloudUpload(string output, string filename, List<CloudProjectPart> cloudProjectParts, List<PS_JSON_Part> cloudProjectFiles,
            List<SeparatedCutList> separatedCutLists, string appKey)
        {
            _output = output;

            _cloudProjectParts = cloudProjectParts;
            _cloudProjectFiles = cloudProjectFiles;
            _separatedCutLists = separatedCutLists;

            _appKey = appKey;

            // DataContext is set before InitializeComponent so the ToolsEnabled binding finds its
            // source as soon as the XAML loads.
            DataContext = this;
            InitializeComponent();

            // Restores the tab that was used for the last successful upload.
            TabControl.SelectedIndex = SettingsController.psSettings.selectedUploadTab;

            // Accounts are only fetched when a cloud token is already present; otherwise the
            // account list stays empty.
            if (!String.IsNullOrEmpty(CloudController.token))
            {
                // Not awaited: PopulateAccounts is async void, so the constructor returns while
                // the request is still running.
                PopulateAccounts();
            }

            // Without a stored API key the TorneNex tab is collapsed, so its lists are never
            // loaded.
            if (!String.IsNullOrEmpty(SettingsController.psSettings.gtpAPIKey))
            {
                // Both loads run at the same time and neither is awaited; each fills its own list
                // and combo box.
                PopulateGTPProjects();
                PopulateGTPPackageCategories();

                txtGTPPackageName.Text = SettingsController.psSettings.selectedGTPPackageName;
                txtGTPPackageNumber.Text = SettingsController.psSettings.selectedGTPPackageNumber;
            } else
            {
                TorneNex.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The incoming file name becomes the default cutfile name, limited to 255 by
            // NormalizeLength.
            if (!String.IsNullOrEmpty(filename))
            {
                txtPackageName.Text = PSUtils.NormalizeLength(filename, 255);
            }
        }
        #endregion

        #region Form Methods
        /// <summary>
        /// Opens the link's address through the shell, which starts whatever handles that kind of
        /// address.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
        }
        #endregion

        #region DataGridView Methods
        /// <summary>
        /// Makes a single click on a grid cell focus and select it at once, unless the cell is
        /// already being edited.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Find the DataGridCell
            var cell = sender as DataGridCell;
            if (!cell.IsEditing)
            {
                if (!cell.IsFocused)
                {
                    cell.Focus();
                }
                if (!cell.IsSelected)
                {
                    cell.IsSelected = true;
                }
            }
        }
        #endregion

        #region Cloud Methods
        /// <summary>
        /// Async void, so callers cannot await it; the spinner shows while the request runs on a
        /// worker thread.
        /// </summary>
        private async void PopulateAccounts()
        {
            TraceLog.Info("ZenbeRia Cloud: Populate Accounts " + SettingsController.psSettings.cloudEmail);

            accounts = new List<CloudAccount>();

            CloudAccountResponse accountResponse = new CloudAccountResponse();

            accountSpinner.Visibility = Visibility.Visible;
            // The sign-in call runs off the UI thread; a null response is swapped for a response
            // that carries a sign-in failure message, so the code below never sees null.
            await Task.Run(() =>
            {
                accountResponse = CloudController.GetAccounts(SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, _appKey)
                    ?? new CloudAccountResponse { message = "Unable to sign in to ZenbeRia Cloud." };
            });
            accountSpinner.Visibility = Visibility.Hidden;

            TraceLog.Info("ZenbeRia Cloud: Populate Accounts Response " + SettingsController.psSettings.cloudEmail + ": " + accountResponse.message);

            // On an empty or missing list, accounts stays the empty list made above and the
            // server's message is shown in its place.
            if (accountResponse.accounts != null && accountResponse.accounts.Any())
            {
                TraceLog.Info(string.Format("ZenbeRia Cloud: Accounts Found: {0}.", accountResponse.accounts.Count()));
                accounts = accountResponse.accounts;

                lblAccountMessage.Content = string.Empty;
                lblAccountMessage.Visibility = Visibility.Collapsed;
            }
            else
            {
                TraceLog.Info("ZenbeRia Cloud: No Accounts Found.");

                lblAccountMessage.Content = accountResponse.message;
                lblAccountMessage.Visibility = Visibility.Visible;
            }

            // Each item reads display_name followed by user_email in brackets, for example "Main
            // [E]"; GetAccountId depends on this exact format.
            List<String> items = new List<String>();
            foreach (CloudAccount account in accounts)
            {
                items.Add(account.display_name + " [" + account.user_email + "]");
            }

            cmbAccount.ItemsSource = items;

            // Setting Text restores the last saved account; if that selects an item,
            // cmbAccount_SelectionChanged follows and loads its projects.
            if (!string.IsNullOrEmpty(SettingsController.psSettings.selectedCloudAccount))
            {
                cmbAccount.Text = SettingsController.psSettings.selectedCloudAccount;
            }
        }

        /// <summary>
        /// Runs each time the account selection changes; it requests only the id, name and location
        /// fields for that account's projects.
        /// </summary>
        private async void PopulateProjects()
        {
            TraceLog.Info("ZenbeRia Cloud: Populate Projects " + SettingsController.psSettings.cloudEmail);
            projects = new List<CloudProject>();

            // GetAccountId reads the selection before the await, so the request is for the account
            // chosen when the load started.
            int accountId = GetAccountId();

            CloudProjectResponse projectResponse = new CloudProjectResponse();
            projectSpinner.Visibility = Visibility.Visible;
            await Task.Run(() =>
            {
                projectResponse = CloudController.GetProjects(accountId, "project_id,project_name,project_location", SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, _appKey)
                    ?? new CloudProjectResponse { message = "Unable to sign in to ZenbeRia Cloud." };
            });
            projectSpinner.Visibility = Visibility.Hidden;

            TraceLog.Info("ZenbeRia Cloud: Populate Projects Response " + SettingsController.psSettings.cloudEmail + ": " + projectResponse.message);

            if (projectResponse.projects != null && projectResponse.projects.Any())
            {
                TraceLog.Info(string.Format("ZenbeRia Cloud: Projects Found: {0}.", projectResponse.projects.Count()));
                projects = projectResponse.projects;

                lblProjectMessage.Content = string.Empty;
                lblProjectMessage.Visibility = Visibility.Collapsed;
            }
            else
            {
                TraceLog.Info("ZenbeRia Cloud: No Projects Found.");

                lblProjectMessage.Content = projectResponse.message;
                lblProjectMessage.Visibility = Visibility.Visible;
            }

            List<String> items = new List<String>();
            foreach (CloudProject project in projects)
            {
                items.Add(project.project_name + " [" + project.project_location + "]");
            }
            // The "<New Project>" entry is always added last, even when no projects came back; the
            // OK handler and cmbProject_SelectionChanged compare against this same literal.
            items.Add("<New Project>");

            cmbProject.ItemsSource = items;

            // The saved project is restored only when the saved account matches the current one,
            // so one account's project name is never offered under another account.
            if (!String.IsNullOrEmpty(SettingsController.psSettings.selectedCloudProject)
                && SettingsController.psSettings.selectedCloudAccount == cmbAccount.SelectedValue.ToString())
            {
                cmbProject.Text = SettingsController.psSettings.selectedCloudProject;
            }
        }

        /// <summary>
        /// Linear search that rebuilds each account's display string and returns the first match's
        /// user_id; it returns 0 when nothing matches, for example with an empty list.
        /// </summary>
        private int GetAccountId()
        {
            foreach (CloudAccount account in accounts)
            {
                string acc = account.display_name + " [" + account.user_email + "]";
                if (cmbAccount.SelectedValue.ToString() == acc)
                {
                    return account.user_id;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same lookup for projects; the "&lt;New Project&gt;" entry never matches, so it yields 0,
        /// which OK replaces with the id returned by CreateProject.
        /// </summary>
        private int GetProjectId()
        {
            foreach (CloudProject project in projects)
            {
                string proj = project.project_name + " [" + project.project_location + "]";
                if (cmbProject.SelectedValue.ToString() == proj)
                {
                    return project.project_id;
                }
            }
            return 0;
        }
        #endregion

        #region TorneNex Methods
        /// <summary>
        /// Same pattern as PopulateAccounts, but the API call is awaited on the UI thread's context
        /// with the stored key.
        /// </summary>
        private async void PopulateGTPProjects()
        {
            TraceLog.Info("STRATUS: Populate Projects");
            gtpProjects = new List<StratusProject>();

            gtpProjectSpinner.Visibility = Visibility.Visible;
            List<StratusProject> projectList = await TorneNexAPIUtility.GetProjects(SettingsController.psSettings.gtpAPIKey);
            // A null result keeps the empty list, so the "no projects" branch below handles it.
            if (projectList != null) gtpProjects = projectList;
            gtpProjectSpinner.Visibility = Visibility.Hidden;

            if (gtpProjects.Any())
            {
                TraceLog.Info(string.Format("STRATUS: Projects Found: {0}.", gtpProjects.Count()));

                lblGTPProjectMessage.Content = string.Empty;
                lblGTPProjectMessage.Visibility = Visibility.Collapsed;
            }
            else
            {
                TraceLog.Info("STRATUS: No Projects Found.");

                lblGTPProjectMessage.Content = "No Projects Found";
                lblGTPProjectMessage.Visibility = Visibility.Visible;
            }

            List<String> items = new List<String>();
            foreach (StratusProject project in gtpProjects)
            {
                // A project with a null name is shown as an empty item.
                items.Add(project.name ?? "");
            }

            cmbGTPProject.ItemsSource = items;

            if (!string.IsNullOrEmpty(SettingsController.psSettings.selectedGTPProject))
            {
                cmbGTPProject.Text = SettingsController.psSettings.selectedGTPProject;
            }
        }

        /// <summary>
        /// Loads the package categories that OK requires for a new TorneNex package.
        /// </summary>
        private async void PopulateGTPPackageCategories()
        {
            TraceLog.Info("STRATUS: Populate Package Categories");
            gtpPackageCategories = new List<StratusPackageCategory>();

            gtpPackageCategorySpinner.Visibility = Visibility.Visible;
            List<StratusPackageCategory> categoryList = await TorneNexAPIUtility.GetPackageCategories(SettingsController.psSettings.gtpAPIKey);
            if (categoryList != null) gtpPackageCategories = categoryList;
            gtpPackageCategorySpinner.Visibility = Visibility.Hidden;

            if (gtpPackageCategories.Any())
            {
                TraceLog.Info(string.Format("STRATUS: Package Categories Found: {0}.", gtpPackageCategories.Count()));

                lblGTPPackageCategoryMessage.Content = string.Empty;
                lblGTPPackageCategoryMessage.Visibility = Visibility.Collapsed;
            }
            else
            {
                TraceLog.Info("STRATUS: No Package Categories Found.");

                lblGTPPackageCategoryMessage.Content = "No Projects Found";
                lblGTPPackageCategoryMessage.Visibility = Visibility.Visible;
            }

            List<String> items = new List<String>();
            foreach (StratusPackageCategory category in gtpPackageCategories)
            {
                items.Add(category.name ?? "");
            }

            cmbGTPPackageCategory.ItemsSource = items;

            if (!string.IsNullOrEmpty(SettingsController.psSettings.selectedGTPPackageCategory))
            {
                cmbGTPPackageCategory.Text = SettingsController.psSettings.selectedGTPPackageCategory;
            }
        }

        /// <summary>
        /// Returns a Task so cmbGTPProject_SelectionChanged can await it; First throws if no
        /// project carries the selected name.
        /// </summary>
        private async Task PopulateGTPModels()
        {
            TraceLog.Info("STRATUS: Populate Models " + SettingsController.psSettings.cloudEmail);
            gtpModels = new List<StratusModel>();

            StratusProject project = gtpProjects.First(x => x.name == cmbGTPProject.SelectedValue.ToString());

            gtpModelSpinner.Visibility = Visibility.Visible;
            List<StratusModel> modelList = await TorneNexAPIUtility.GetModels(SettingsController.psSettings.gtpAPIKey, project.id);
            // Only models with isFieldOrderz set are kept; a null result leaves the list empty,
            // and the hint below tells the user how to make a model show up.
            if (modelList != null) gtpModels = modelList.Where(x => x.isFieldOrderz).ToList();
            gtpModelSpinner.Visibility = Visibility.Hidden;

            if (gtpModels.Any())
            {
                TraceLog.Info(string.Format("STRATUS: Models Found: {0}.", gtpModels.Count()));

                txtGTPModelMessage.Text = string.Empty;
                txtGTPModelMessage.Visibility = Visibility.Collapsed;
            }
            else
            {
                TraceLog.Info("STRATUS: No Models Found.");

                txtGTPModelMessage.Text = "No Models Found.  Please publish an empty model to STRATUS and mark it as “Publish Packages” in the Models Dashboard.";
                txtGTPModelMessage.Visibility = Visibility.Visible;
            }

            List<String> items = new List<String>();
            foreach (StratusModel model in gtpModels)
            {
                items.Add(model.name ?? "");
            }

            cmbGTPModel.ItemsSource = items;

            // Setting Text restores the saved model; if it selects an item,
            // cmbGTPModel_SelectionChanged loads that model's packages.
            if (!string.IsNullOrEmpty(SettingsController.psSettings.selectedGTPModel))
            {
                cmbGTPModel.Text = SettingsController.psSettings.selectedGTPModel;
            }
        }

        /// <summary>
        /// Two uses: with no name it loads the model's packages for OK's duplicate check; with a
        /// name, after creation, it fetches that package so its id can be read.
        /// </summary>
        private async Task PopulateGTPPackages(string packageName = "")
        {
            TraceLog.Info("STRATUS: Populate Packages " + SettingsController.psSettings.cloudEmail);
            // The list is cleared first, so with no model selected the duplicate check finds
            // nothing and the later lookup returns null.
            gtpPackages = new List<StratusPackage>();

            if (cmbGTPModel.SelectedValue == null)
            {
                return;
            }

            StratusModel model = gtpModels.First(x => x.name == cmbGTPModel.SelectedValue.ToString());

            gtpModelSpinner.Visibility = Visibility.Visible;

            // The query string always turns off the total count; with packageName "P1" it becomes
            // ?disabletotal=true&name%20%3D%3D%20%22P1%22, a percent-encoded name == "P1" filter.
            string uri = "?disabletotal=true";
            if (!String.IsNullOrEmpty(packageName))
            {
                uri = uri + "&name%20%3D%3D%20%22" + Uri.EscapeDataString(packageName) + "%22";
            }

            List<StratusPackage> packageList = await TorneNexAPIUtility.GetPackages(SettingsController.psSettings.gtpAPIKey, model.id, uri);
            if (packageList != null) gtpPackages = packageList;
            gtpModelSpinner.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Event Methods

        /// <summary>
        /// Disables every bound input, shows the main spinner and a status line; each exit path of
        /// btnOK_Click must call UnlockForm unless the window closes.
        /// </summary>
        private void LockForm()
        {
            ToolsEnabled = false;
            NotifyPropertyChanged("ToolsEnabled");

            mainSpinner.Visibility = Visibility.Visible;
            txtMessage.Text = "Processing...";
        }

        /// <summary>
        /// Undoes LockForm and clears the status text, ready for another try.
        /// </summary>
        private void UnlockForm()
        {
            ToolsEnabled = true;
            NotifyPropertyChanged("ToolsEnabled");

            mainSpinner.Visibility = Visibility.Collapsed;
            txtMessage.Text = "";
        }

        /// <summary>
        /// Async void click handler. Each early return must unlock the form, because the window
        /// stays open; after a success it closes with DialogResult true.
        /// </summary>
        private async void btnOK_Click(object sender, RoutedEventArgs e)
        {
            LockForm();

            // Tab 0 is ZenbeRia Cloud and tab 1 is STRATUS, matching the order in the XAML.
            if (TabControl.SelectedIndex == 0)
            {
                #region ZenbeRia Cloud
                // Needs an account, a project, and a package name; the "<New Project>" choice also
                // needs a name and location for the new project.
                if (cmbAccount.SelectedItem != null
                    && ((cmbProject.SelectedItem != null && cmbProject.SelectedValue.ToString() != "<New Project>"
                        || (cmbProject.SelectedItem != null && cmbProject.SelectedValue.ToString() == "<New Project>"
                        && (!string.IsNullOrEmpty(txtNewProjectName.Text) && !string.IsNullOrEmpty(txtNewProjectLocation.Text))))
                    && !string.IsNullOrEmpty(txtPackageName.Text)))
                {
                    AnalyticsController.SubmitAnalytics("Upload to ZenbeRia Cloud", "");

                    // The text box is updated with the normalized name, so what the user sees
                    // matches what is sent.
                    txtPackageName.Text = PSUtils.NormalizeLength(txtPackageName.Text, 255);

                    int accountId = GetAccountId();
                    int projectId = GetProjectId();
                    // Filled by SendCutFile's out parameter and used to build the link to the
                    // upload.
                    int cutfileId = 0;

                    // The text values are copied into locals before any await so the worker
                    // lambdas do not read UI controls from another thread.
                    string newProjectName = txtNewProjectName.Text;
                    string newProjectLocation = txtNewProjectLocation.Text;
                    string cutFileName = txtPackageName.Text;

                    // A new project is checked for a name clash in the account; an existing
                    // project is instead checked for a cutfile name clash.
                    if (cmbProject.SelectedValue.ToString() == "<New Project>")
                    {
                        txtMessage.Text = "Checking project name.";

                        try
                        {
                            // A clash stops the upload with a warning; any exception from the
                            // check is caught below and reported as a server problem.
                            if (await Task.Run(() => CloudController.CheckDuplicateProjectName(accountId, newProjectName,
                                SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, _appKey)))
                            {
                                ConfirmationViewUtility.DisplayConfirmationView("That project name already exists for this account.  Please choose a different name.", MessageType.Warning);

                                UnlockForm();
                                return;
                            }
                        }
                        catch
                        {
                            TraceLog.Warning("ZenbeRia Cloud: There was an issue communicating with the server.");
                            ConfirmationViewUtility.DisplayConfirmationView("There was an issue communicating with the server.  Please try again.", MessageType.Error);

                            UnlockForm();
                            return;
                        }
                    }
                    else
                    {
                        txtMessage.Text = "Checking cutfile name.";

                        try
                        {
                            int cutfile_id = 0;
                            // The call reports through out cutfile_id the id of the clashing
                            // cutfile, which the overwrite path needs.
                            if (await Task.Run(() => CloudController.CheckDuplicateCutFileName(accountId, projectId, cutFileName,
                                SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, _appKey, out cutfile_id)))
                            {
                                // Overwriting needs both the user's yes and a positive id; if
                                // either is missing the upload stops and the form unlocks.
                                if (ConfirmationViewUtility.DisplayConfirmationView("That cutfile name already exists for this project.\n\nWould you like to overwrite the existing cutfile?", MessageType.Information, true)
                                    && cutfile_id > 0)
                                {
                                    // The old cutfile is deleted before the new one is sent; the
                                    // delete's result is not checked.
                                    await Task.Run(() => CloudController.DeleteCloudCutFile(cutfile_id,
                                        SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, _appKey));
                                } else
                                {
                                    UnlockForm();
                                    return;
                                }
                            }
                        }
                        catch
                        {
                            TraceLog.Warning("ZenbeRia Cloud: There was an issue communicating with the server.");
                            ConfirmationViewUtility.DisplayConfirmationView("There was an issue communicating with the server.  Please try again.", MessageType.Error);

                            UnlockForm();
                            return;
                        }
                    }

                    string message = string.Empty;

                    // The new project is created only after the name check passed; its id replaces
                    // the 0 from GetProjectId.
                    if (cmbProject.SelectedValue.ToString() == "<New Project>")
                    {
                        txtMessage.Text = "Creating new project.";

                        CloudNewProjectResponse projectResponse = await Task.Run(() => CloudController.CreateProject(accountId, SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, _appKey, newProjectName, newProjectLocation));
                        // A missing data object means creation failed; the server's message is
                        // shown and the upload stops before anything is sent.
                        if (projectResponse.data == null)
                        {
                            TraceLog.Warning("ZenbeRia Cloud: " + projectResponse.message);
                            ConfirmationViewUtility.DisplayConfirmationView(projectResponse.message, MessageType.Warning);

                            UnlockForm();
                            return;
                        }

                        projectId = projectResponse.data.project_id;
                    }

                    // Source files are attached only when the ImportedFrom path still exists on
                    // disk; missing files are skipped without notice.
                    List<FileInfo> projectFiles = new List<FileInfo>();
                    foreach (PS_JSON_Part part in _cloudProjectFiles)
                    {
                        if (File.Exists(part.ImportedFrom))
                        {
                            projectFiles.Add(new FileInfo(part.ImportedFrom));
                        }
                    }

                    txtMessage.Text = "Uploading cutfile.";

                    // This step changes the shared part objects themselves, not copies of them, so
                    // it runs once: a second OK after a failed send must not escape them again.
                    if (!_partDataEscaped)
                    {
                        // Backslashes are doubled first so the backslashes added by the next step
                        // are not doubled again; for example C:\a becomes C:\\a.
                        foreach (CloudProjectPart part in _cloudProjectParts)
                        {
                            part.part_data = part.part_data.Replace(@"\", @"\\");
                            // A double quote that directly follows a fraction gets a backslash in
                            // front of it, so 3/4" becomes 3/4\". Other quotes are left alone.
                            part.part_data = Regex.Replace(part.part_data, @"(\d+\/\d+)""", @"$1\""");
                        }
                        // Set after the loop so a retry after a failed send reuses the already
                        // escaped text.
                        _partDataEscaped = true;
                    }

                    // An empty start or due date is sent as DateTime.MinValue; any other text goes
                    // through DateTime.Parse with the current culture.
                    CloudCutFile ccf = new CloudCutFile
                    {
                        user_id = accountId,
                        project_id = projectId,
                        cutfile_name = cutFileName,
                        filedata = _output,
                        startdate = !string.IsNullOrEmpty(txtPackageStartDate.Text) ? DateTime.Parse(txtPackageStartDate.Text) : DateTime.MinValue,
                        duedate = !string.IsNullOrEmpty(txtPackageDueDate.Text) ? DateTime.Parse(txtPackageDueDate.Text) : DateTime.MinValue
                    };
                    
                    // Runs on a worker thread; the bool result decides success, while message
                    // holds the server's text and cutfileId the new cutfile's id.
                    if (await Task.Run(() => CloudController.SendCutFile(ccf,
                        SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, _appKey, _cloudProjectParts, true, projectFiles.ToArray(), out message, out cutfileId)))
                    {
                        TraceLog.Info(string.Format("ZenbeRia Cloud: {0} part(s) submitted to ZenbeRia Cloud", _cloudProjectParts.Count()));

                        // The account and project are saved so the next dialog can preselect them;
                        // for a new project its typed name is saved, though the list shows it with
                        // its location.
                        SettingsController.psSettings.selectedCloudAccount = cmbAccount.SelectedValue.ToString();

                        if (cmbProject.SelectedValue.ToString() == "<New Project>")
                        {
                            SettingsController.psSettings.selectedCloudProject = txtNewProjectName.Text;
                        }
                        else
                        {
                            SettingsController.psSettings.selectedCloudProject = cmbProject.SelectedValue.ToString();
                        }

                        SettingsController.psSettings.selectedUploadTab = TabControl.SelectedIndex;

                        SettingsController.SaveSettings();

                        // The link is built from the account, project and cutfile ids and offered
                        // in the success message.
                        string uploadLink = string.Format("https://portal.example/cut-parts/?uid={0}&pid={1}&cf={2}", accountId, projectId, cutfileId);

                        int count = _cloudProjectParts.Count();
                        ConfirmationViewUtility.DisplayConfirmationView(count.ToString() + " part(s) submitted to ZenbeRia Cloud", MessageType.Success, false, "Click here to view your upload.", uploadLink);

                        // Setting DialogResult ends the dialog with true; Close follows.
                        DialogResult = true;
                        this.Close();
                    }
                    else
                    {
                        // On failure the form stays open; the parts keep their escaped text, so
                        // the user can press OK again.
                        TraceLog.Warning("ZenbeRia Cloud: " + message);
                        ConfirmationViewUtility.DisplayConfirmationView(message, MessageType.Error);

                        UnlockForm();
                    }
                }
                else
                {
                    ConfirmationViewUtility.DisplayConfirmationView("Please complete all required fields.", MessageType.Warning);

                    UnlockForm();
                }
                #endregion
            } else if (TabControl.SelectedIndex == 1)
            {
                #region TorneNex
                // Needs a project, model, category and package name; otherwise the user is warned
                // and the handler returns.
                if (cmbGTPProject.SelectedItem != null && cmbGTPModel.SelectedItem != null && cmbGTPPackageCategory.SelectedItem != null
                    && !string.IsNullOrEmpty(txtGTPPackageName.Text))
                {
                    // Case-insensitive match against the packages loaded when the model was
                    // chosen, so "Pipe" and "pipe" count as the same name.
                    if (gtpPackages.Where(x => x.name.ToLower() == txtGTPPackageName.Text.ToLower()).Any())
                    {
                        lblGTPPackageMessage.Content = "A Package by this name already exists.";
                        lblGTPPackageMessage.Visibility = Visibility.Visible;

                        UnlockForm();
                        return;
                    }

                    lblGTPPackageMessage.Content = string.Empty;
                    lblGTPPackageMessage.Visibility = Visibility.Collapsed;
                } else
                {
                    ConfirmationViewUtility.DisplayConfirmationView("Please complete all required fields.", MessageType.Warning);

                    UnlockForm();
                    return;
                }

                // These lookups use the same exact-name match as the loaders; First throws if a
                // list changed and no longer holds the selected name.
                StratusProject project = gtpProjects.First(x => x.name == cmbGTPProject.SelectedValue.ToString());
                StratusModel model = gtpModels.First(x => x.name == cmbGTPModel.SelectedValue.ToString());
                StratusPackageCategory packageCategory = gtpPackageCategories.First(x => x.name == cmbGTPPackageCategory.SelectedValue.ToString());
                string packageName = txtGTPPackageName.Text;
                string packageNumber = txtGTPPackageNumber.Text;

                // The result of CreatePackage is not used; the new package is found by asking for
                // it by name.
                await TorneNexAPIUtility.CreatePackage(SettingsController.psSettings.gtpAPIKey, model.id, packageName, packageNumber, packageCategory.id);

                await PopulateGTPPackages(packageName);

                // This match is case-sensitive, unlike the duplicate check; if no package is
                // found, the else branch reports a failure.
                StratusPackage package = gtpPackages.FirstOrDefault(x => x.name == packageName);
                if (package != null)
                {
                    try
                    {
                        // Each cut list is written here as a file, then attached; CreateDirectory
                        // does nothing if the folder already exists.
                        string filePath = LocalPaths.psDocuments + "\\Files\\";

                        Directory.CreateDirectory(filePath);

                        // The ids are written into each cut list's metadata, so the uploaded JSON
                        // names its project, model and package.
                        foreach (SeparatedCutList cutlist in _separatedCutLists)
                        {
                            cutlist.metadata.ProjectId = project.id;
                            cutlist.metadata.ModelId = model.id;
                            cutlist.metadata.PackageId = package.id;

                            // The file name uses NominalSize, or OuterDiameter when that is null;
                            // for example Material "Copper" with a diameter of 0.5 gives
                            // Copper-0.5.psvr before ValidChars cleans each part.
                            string idx = cutlist.metadata.NominalSize == null ? cutlist.metadata.OuterDiameter.ToString() : cutlist.metadata.NominalSize;
                            string cutListFile = Path.Combine(filePath, string.Format("{0}-{1}.psvr", PSUtils.ValidChars(cutlist.metadata.Material), PSUtils.ValidChars(idx)));
                            // Any earlier file of the same name is deleted first, so two cut lists
                            // that map to the same name overwrite each other on disk.
                            if (File.Exists(cutListFile))
                            {
                                File.Delete(cutListFile);
                            }

                            using (FileStream fs = File.Create(cutListFile))
                            {
                                // The cut list is serialized with Json.NET's default settings and
                                // written as UTF-8 bytes.
                                Byte[] content = new UTF8Encoding(true).GetBytes(JsonConvert.SerializeObject(cutlist));
                                fs.Write(content, 0, content.Length);
                            }

                            // A failed cut list upload stops the whole process with an error; the
                            // package already created stays on the server.
                            StratusPackageAttachment cutListAttachment = await TorneNexAPIUtility.CreatePackageAttachment(SettingsController.psSettings.gtpAPIKey, package.id, cutListFile);
                            if (cutListAttachment == null)
                            {
                                TraceLog.Warning("STRATUS: There was an issue uploading the Package cut list.");
                                ConfirmationViewUtility.DisplayConfirmationView("STRATUS: There was an issue uploading the Package cut list.", MessageType.Error);

                                UnlockForm();
                                return;
                            }
                        }

                        // Failures of source file uploads are only counted; for example 5 files
                        // with 2 failures report 3 attachments uploaded and 2 failed.
                        int errCount = 0;
                        foreach (PS_JSON_Part part in _cloudProjectFiles)
                        {
                            StratusPackageAttachment fileAttachment = await TorneNexAPIUtility.CreatePackageAttachment(SettingsController.psSettings.gtpAPIKey, package.id, part.ImportedFrom);
                            if (fileAttachment == null)
                            {
                                errCount++;
                            }
                        }

                        // The link points to the new package's cut list tab, built from the
                        // project, model and package ids.
                        string uploadLink = "https://www.tornenex.com/orders?projectId=" + project.id + "&modelId=" + model.id + "&orderId=" + package.id + "#tab_cut-lists";

                        if (errCount > 0)
                        {
                            string warning = string.Format("STRATUS: Created {0} Package and uploaded Cut File with {1} attachments. {2} attachments failed to upload.",
                                packageName, _cloudProjectFiles.Count() - errCount, errCount);
                            TraceLog.Warning(warning);
                            ConfirmationViewUtility.DisplayConfirmationView(warning, MessageType.Warning, false, "Click here to view your upload.", uploadLink);
                        } else
                        {
                            string warning = string.Format("STRATUS: Created {0} Package and uploaded Cut File with {1} attachments.",
                                packageName, _cloudProjectFiles.Count());
                            TraceLog.Info(warning);
                            ConfirmationViewUtility.DisplayConfirmationView(warning, MessageType.Success, false, "Click here to view your upload.", uploadLink);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the write or upload steps is logged and shown; the code
                        // then still saves settings and closes the dialog.
                        TraceLog.Error("STRATUS: There was an issue creating the Package. " + ex.Message, ex);
                        ConfirmationViewUtility.DisplayConfirmationView("STRATUS: There was an issue creating the Package. " + ex.Message, MessageType.Error);
                    }

                    // Reached whether the upload steps succeeded or threw, so the choices are
                    // saved either way.
                    SettingsController.psSettings.selectedGTPProject = project.name;
                    SettingsController.psSettings.selectedGTPModel = model.name;
                    SettingsController.psSettings.selectedGTPPackageName = packageName;
                    SettingsController.psSettings.selectedGTPPackageNumber = packageNumber;
                    SettingsController.psSettings.selectedGTPPackageCategory = packageCategory.name;
                    SettingsController.psSettings.selectedUploadTab = TabControl.SelectedIndex;

                    SettingsController.SaveSettings();

                    DialogResult = true;
                    this.Close();
                }
                else
                {
                    // Reached when the package could not be found by name after creation; the form
                    // unlocks for another try.
                    TraceLog.Warning("STRATUS: There was an issue creating the Package.");
                    ConfirmationViewUtility.DisplayConfirmationView("STRATUS: There was an issue creating the Package.", MessageType.Error);

                    UnlockForm();
                }
                #endregion
            }
        }

        /// <summary>
        /// Closes with DialogResult true, like a finished upload; btnSaveLocal_Click is the only
        /// path here that returns false.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }
        #endregion

        #region Misc. Form Methods
        /// <summary>
        /// Only records that disposal happened; there is nothing else to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        /// <summary>
        /// Calls Dispose(bool) and tells the garbage collector not to run a finalizer for this
        /// object.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each new account choice reloads the project list, which also clears and rebuilds
        /// projects.
        /// </summary>
        private void cmbAccount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PopulateProjects();
        }

        /// <summary>
        /// Closes with DialogResult false, which the caller can read as a choice to save locally.
        /// </summary>
        private void btnSaveLocal_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Shows the new project name and location inputs only while "&lt;New Project&gt;" is
        /// selected; a null selection hides them.
        /// </summary>
        private void cmbProject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(cmbProject.SelectedValue != null && cmbProject.SelectedValue.ToString() == "<New Project>")
            {
                grdNewProjectName.Visibility = Visibility.Visible;
                grdNewProjectLocation.Visibility = Visibility.Visible;
            } else
            {
                grdNewProjectName.Visibility = Visibility.Collapsed;
                grdNewProjectLocation.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Loads the chosen project's models; that in turn may select a model and load its
        /// packages.
        /// </summary>
        private async void cmbGTPProject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await PopulateGTPModels();
        }

        /// <summary>
        /// Loads packages with no name filter, which fills the list OK uses for its duplicate-name
        /// check.
        /// </summary>
        private async void cmbGTPModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await PopulateGTPPackages();
        }

        /// <summary>
        /// Nothing happens here; the category is read from the combo box when OK is pressed.
        /// </summary>
        private void cmbGTPPackageCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// CallerMemberName supplies the calling property's name when none is passed; any exception
        /// thrown by a handler is logged, using its inner exception when there is one, and not
        /// rethrown.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            try
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception ex)
            {
                Exception inner = ex.InnerException ?? ex;
                TraceLog.Error(inner.Message, inner);
            }
        }
    }
}
