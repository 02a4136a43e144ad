/*
 * Dialog that signs in to the cloud service with the saved email and password, lists the user's
 * accounts, and then lists the projects of whichever account is picked. Accounts load from the
 * constructor and projects reload on every account change. Each load runs the service call on a
 * worker thread, shows a spinner meanwhile, and fills its combo box with display strings. Those
 * strings are the only link back to the data: GetAccountId and GetProjectId rebuild them and
 * compare them with the selection to find the numeric id.
 */
using FenveRo;
using FenveRo.Models;
using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using FileLogger;
using ZenbeRia.Controllers;

namespace ZenbeRia.Views
{
    /// <summary>
    /// Interaction logic for frmCloudSync.xaml
    /// </summary>
    public partial class frmCloudSync : ThemedWindow, IDisposable
    {
        /// <summary>
        /// The most recently loaded accounts and projects; the id lookups search these by display
        /// text, so they must match what the combo boxes show.
        /// </summary>
        private List<CloudAccount> accounts = new List<CloudAccount>();
        private List<CloudProject> projects = new List<CloudProject>();
        private bool disposedValue;
        /// <summary>
        /// Set by OK to the chosen project's id; it stays 0 after Cancel or Save Local, or when no
        /// project text matches.
        /// </summary>
        public int ProjectId;

        public frmCloudSync()
        {
            InitializeComponent();
            // PopulateAccounts is async void, so the constructor returns before the accounts
            // arrive.
            PopulateAccounts();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
        }

        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;
            // A click on a cell that is not being edited focuses and selects it first, so one
            // click is enough to act on it.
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

        private async void PopulateAccounts()
        {
            TraceLog.Info("ZenbeRia Cloud: Populate Accounts " + SettingsController.psSettings.cloudEmail);
            accounts = new List<CloudAccount>();
            CloudAccountResponse accountResponse = new CloudAccountResponse();
            accountSpinner.Visibility = Visibility.Visible;
            // The call runs on a worker thread, so the spinner shows and the window stays responsive.
            accountResponse = await Task.Run(() => CloudController.GetAccounts(SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, SettingsController.GetPSConnectEncryptionKey()))
                ?? new CloudAccountResponse { message = "Unable to sign in to ZenbeRia Cloud." };
            // The spinner is hidden whatever the result. A null response has already been swapped
            // for one holding a sign-in failure message, which the label then shows.
            accountSpinner.Visibility = Visibility.Hidden;
            TraceLog.Info("ZenbeRia Cloud: Populate Accounts Response " + SettingsController.psSettings.cloudEmail + ": " + accountResponse.message);

            // A missing or empty account list leaves accounts empty, so the combo box ends up with
            // no items and the service message is shown instead.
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

            List<string> accountList = new List<string>();
            foreach (CloudAccount account in accounts)
            {
                // The display format is name [email]. GetAccountId rebuilds exactly this text to
                // find the account, so both places must change together.
                accountList.Add(account.display_name + " [" + account.user_email + "]");
            }
            cmbAccount.ItemsSource = accountList;

            // Restores the last account chosen on OK, matched by its display text.
            if (!string.IsNullOrEmpty(SettingsController.psSettings.selectedCloudAccount))
            {
                cmbAccount.Text = SettingsController.psSettings.selectedCloudAccount;
            }
        }

        private async void PopulateProjects()
        {
            TraceLog.Info("ZenbeRia Cloud: Populate Projects " + SettingsController.psSettings.cloudEmail);
            projects = new List<CloudProject>();
            // 0 when the selected text matches no loaded account; that value is still sent to the
            // service.
            int accountId = GetAccountId();

            CloudProjectResponse projectResponse = new CloudProjectResponse();
            projectSpinner.Visibility = Visibility.Visible;

            projectResponse = await Task.Run(() => CloudController.GetProjects(accountId, "project_id,project_name,project_location", SettingsController.psSettings.cloudEmail, SettingsController.psSettings.cloudPassword, SettingsController.GetPSConnectEncryptionKey()))
                ?? new CloudProjectResponse { message = "Unable to sign in to ZenbeRia Cloud." };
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

            List<string> projectList = new List<string>();
            foreach (CloudProject project in projects)
            {
                // Uses the name [location] format, which GetProjectId must rebuild identically.
                projectList.Add(project.project_name + " [" + project.project_location + "]");
            }
            cmbProject.ItemsSource = projectList;

            // The saved project is restored only when the saved account is the one now selected,
            // so a project from another account is not applied.
            if (!string.IsNullOrEmpty(SettingsController.psSettings.selectedCloudProject) && SettingsController.psSettings.selectedCloudAccount == cmbAccount.SelectedValue.ToString())
            {
                cmbProject.Text = SettingsController.psSettings.selectedCloudProject;
            }
        }

        /// <summary>
        /// Returns the user_id of the first account whose rebuilt display text equals the selected
        /// value, or 0 when none does.
        /// </summary>
        private int GetAccountId()
        {
            foreach (CloudAccount account in accounts)
            {
                string text = account.display_name + " [" + account.user_email + "]";
                if (cmbAccount.SelectedValue.ToString() == text)
                {
                    return account.user_id;
                }
            }
            return 0;
        }

        private int GetProjectId()
        {
            foreach (CloudProject project in projects)
            {
                string text = project.project_name + " [" + project.project_location + "]";
                if (cmbProject.SelectedValue.ToString() == text)
                {
                    return project.project_id;
                }
            }
            return 0;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Both combo boxes need a selection; otherwise a message is shown and the dialog stays
            // open.
            if (cmbAccount.SelectedItem != null && cmbProject.SelectedItem != null)
            {
                ProjectId = GetProjectId();
                // Stored in the shared settings in memory only; nothing is saved to disk here.
                SettingsController.psSettings.selectedCloudAccount = cmbAccount.SelectedValue.ToString();
                SettingsController.psSettings.selectedCloudProject = cmbProject.SelectedValue.ToString();
                DialogResult = true;
                Close();
            }
            else
            {
                MessageBox.Show("Please complete all required fields.", "ZenbeRia Connect");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        private void cmbAccount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every account change reloads the projects; PopulateProjects is async void, so the
            // handler returns before they arrive.
            PopulateProjects();
        }

        private void btnSaveLocal_Click(object sender, RoutedEventArgs e)
        {
            // Ends with a false result and leaves ProjectId untouched, the same outcome as Cancel.
            DialogResult = false;
            Close();
        }
    }
}
