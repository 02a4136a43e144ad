/*
 * Shows and edits the shared settings held in SettingsController.psSettings. The constructor picks
 * which controls appear for the given ConnectVersion. DisplaySettings then copies every settings
 * list into the window's observable collections, binds them to the grids, fills the other controls
 * and checks any stored cloud credentials and app key. Row buttons add, delete and reorder entries
 * in those collections only. Apart from the linked-data update, psSettings is changed only when OK
 * runs SaveSettings, which reads the controls back, drops incomplete rows and persists. The cloud
 * and app-key sections keep their state in the button captions, and the click handlers read those
 * captions to choose between logging in and out, or checking and clearing the key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Xml.Linq;
using System.Diagnostics;
using ZenbeRia.Models;
using System.ComponentModel;
using ZenbeRia.Controllers;
using FenveRo;
using System.Globalization;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using FileLogger;

namespace ZenbeRia.Views
{
    /// <summary>
    /// Interaction logic for frmSettings.xaml
    /// </summary>
    public partial class frmSettings : DevExpress.Xpf.Core.ThemedWindow, IDisposable, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Guards Dispose(bool) so that its body runs only once.
        /// </summary>
        private bool disposedValue;

        private ObservableCollection<string> _themes;

        /// <summary>
        /// Choices for the theme selector, filled in the constructor with the two Enum_Color_Theme
        /// names. The setter raises PropertyChanged, so bindings made through DataContext = this
        /// pick up a new list.
        /// </summary>
        public ObservableCollection<string> Themes
        {
            get { return _themes; }
            set
            {
                if (_themes != value)
                {
                    _themes = value;
                    NotifyPropertyChanged("Themes");
                }
            }
        }
        private string _colorTheme;

        /// <summary>
        /// Theme name loaded from psSettings.colorTheme and saved back to it. Setting an equal
        /// string raises no notification.
        /// </summary>
        public string ColorTheme
        {
            get { return _colorTheme; }
            set
            {
                if (_colorTheme != value)
                {
                    _colorTheme = value;
                    NotifyPropertyChanged("ColorTheme");
                }
            }
        }
       
        
        private string _userGuideURL;

        /// <summary>
        /// Link for the user guide, chosen for each ConnectVersion in ChangeVersion. It stays null
        /// for a version that no switch case matches.
        /// </summary>
        public string UserGuideURL
        {
            get { return _userGuideURL; }
            set
            {
                if (_userGuideURL != value)
                {
                    _userGuideURL = value;
                    NotifyPropertyChanged("UserGuideURL");
                }
            }
        }
       
        /// <summary>
        /// Working copies of the settings lists behind the grids. They start empty, and
        /// DisplaySettings replaces the seven settings-backed collections with new ones on each
        /// load or import. The add, delete and move handlers must therefore reach them through
        /// these fields and not hold on to an earlier instance.
        /// </summary>
        ObservableCollection<DataMap> dataMaps = new ObservableCollection<DataMap>();
        ObservableCollection<DataFilter> dataFilters = new ObservableCollection<DataFilter>();
        ObservableCollection<StrutRule> strutRules = new ObservableCollection<StrutRule>();
        ObservableCollection<CloudDataMap> cloudDataMaps = new ObservableCollection<CloudDataMap>();
        ObservableCollection<string> operationsList = new ObservableCollection<string>();
        private ObservableCollection<EndCondition> endConditions = new ObservableCollection<EndCondition>();
        /// <summary>
        /// Never replaced, only cleared and refilled by DisplaySettings.
        /// </summary>
        private ObservableCollection<string> standards = new ObservableCollection<string>();
        ObservableCollection<BranchKeyword> branchKeywords = new ObservableCollection<BranchKeyword>();
        ObservableCollection<TeeKeyword> teeKeywords = new ObservableCollection<TeeKeyword>();

        #endregion

        #region Constructors

        /// <summary>
        /// Setup order matters. The data context comes first so that bindings made by
        /// InitializeComponent resolve against this window. Named controls exist only after
        /// InitializeComponent. ChangeVersion runs before DisplaySettings, so visibility is fixed
        /// before values are loaded.
        /// </summary>
        public frmSettings(ConnectVersion version, bool partnerApp, string softwareVersion)
        {
            this.DataContext = this; // Set the data context for data binding

            InitializeComponent();

            ChangeVersion(version);

            // A partner build hides the support tab whatever ChangeVersion chose.
            if (partnerApp)
            {
                tabSupport.Visibility = Visibility.Collapsed;
            }
            
            this.Themes = new ObservableCollection<string>() { Enum_Color_Theme.Light.ToString(), Enum_Color_Theme.Dark.ToString() };

            lblVersion.Content = softwareVersion;

            try
            {
                TraceLog.Info("Initializing Settings Dialog.");

                // DisplaySettings runs here up to its first await. A fault in that part is kept
                // in the task, so it is rethrown for the catch below.
                Task display = DisplaySettings();
                if (display.IsFaulted)
                    display.GetAwaiter().GetResult();

            }
            catch (Exception ex)
            {
                // Only faults raised before DisplaySettings first awaits land here. The credential
                // and key checks after that point catch and show their own errors.
                TraceLog.Error(ex.Message, ex);

                MessageBox.Show(ex.Message, "ZenbeRia Connect: Display Settings");
            }

        }

        #endregion

        #region Methods

        #region Header

        /// <summary>
        /// Picks the control layout and user guide link for the host version. Each case calls one
        /// Mode_ method and sets UserGuideURL. A version with no case leaves every control at its
        /// XAML default and leaves the link unset.
        /// </summary>
        private void ChangeVersion(ConnectVersion version)
        {           
          
            switch (version)
            {
                #region Revit

                case ConnectVersion.Revit:
                    Mode_Revit();

                    UserGuideURL = @"https://portal.vendor.example/wp-content/uploads/ps_connect_revit_user_guide.pdf";
                    break;

                #endregion

                #region AutoCAD

                case ConnectVersion.AutoCAD:
                    Mode_AutoCAD();

                    UserGuideURL = @"https://portal.vendor.example/wp-content/uploads/ps_connect_autocad_user_guide.pdf";
                    break;

                #endregion

                #region Inventor

                case ConnectVersion.Inventor:
                    Mode_Inventor();

                    UserGuideURL = @"https://portal.vendor.example/wp-content/uploads/ps_connect_inventor_user_guide.pdf";
                    break;

                #endregion

                #region SDS2

                case ConnectVersion.SDS2:
                    Mode_SDS2();

                    UserGuideURL = @"https://portal.vendor.example/wp-content/uploads/ps_connect_sds2_user_guide.pdf";


                    break;

                #endregion

                #region Tekla

                case ConnectVersion.Tekla:
                    Mode_Tekla();

                    UserGuideURL = @"https://portal.vendor.example/wp-content/uploads/2025/03/ps_connect_tekla_user_guide_rev01.pdf";
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// Each Mode_ method sets only the controls it names. Anything it skips keeps the
        /// visibility from the XAML.
        /// </summary>
        private void Mode_Revit()
        {
            chkBendData.Visibility = Visibility.Visible;
            chkLimitToCurrentView.Visibility = Visibility.Visible;
            chkSpoolSheets.Visibility = Visibility.Visible;
            grdDockScale.Visibility = Visibility.Visible;

            chkExcludeExisting.Visibility = Visibility.Collapsed;
        }

        private void Mode_AutoCAD()
        {
            chkBendData.Visibility = Visibility.Collapsed;
            chkLimitToCurrentView.Visibility = Visibility.Collapsed; 
            chkSpoolSheets.Visibility = Visibility.Collapsed;
            chkExcludeExisting.Visibility = Visibility.Collapsed;
            grdDockScale.Visibility = Visibility.Collapsed;
        }

        private void Mode_Inventor()
        {
            chkBendData.Visibility = Visibility.Collapsed;
            chkLimitToCurrentView.Visibility = Visibility.Collapsed;
            chkSpoolSheets.Visibility = Visibility.Collapsed;
            chkExcludeExisting.Visibility = Visibility.Collapsed;
            grdDockScale.Visibility = Visibility.Collapsed;
            // This mode and Mode_SDS2 are the only ones that hide the hanger prefab and branch
            // extension tabs.
            tabHangerPrefab.Visibility = Visibility.Collapsed;
            tabBranchExtensions.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The only mode that shows chkExcludeExisting and hides the weld and fitting checkboxes.
        /// </summary>
        private void Mode_SDS2()
        {
            chkExcludeExisting.Visibility = Visibility.Visible;
            chkBendData.Visibility = Visibility.Collapsed;
            chkWeldData.Visibility = Visibility.Collapsed;
            chkFittingData.Visibility = Visibility.Collapsed;
            chkLimitToCurrentView.Visibility = Visibility.Collapsed;
            chkSpoolSheets.Visibility = Visibility.Collapsed;
            grdDockScale.Visibility = Visibility.Collapsed;
            tabHangerPrefab.Visibility = Visibility.Collapsed;
            tabBranchExtensions.Visibility = Visibility.Collapsed;

            // Collapsing grpCloudSync here and in Mode_Tekla lasts past ModeRegistered, which
            // changes only IsEnabled, so the group stays hidden after a successful login.
            grpCloudSync.Visibility = Visibility.Collapsed;
        }

        private void Mode_Tekla()
        {
            chkBendData.Visibility = Visibility.Collapsed;
            chkLimitToCurrentView.Visibility = Visibility.Collapsed;
            chkSpoolSheets.Visibility = Visibility.Collapsed;
            chkExcludeExisting.Visibility= Visibility.Collapsed;
            grdDockScale.Visibility= Visibility.Collapsed;
            grpCloudSync.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Initialize UI

        /// <summary>
        /// Loads psSettings into the dialog; both the constructor and an import call it. The lists
        /// are copied into new collections, so adding or removing grid rows does not change
        /// psSettings until SaveSettings assigns filtered copies back.
        /// </summary>
        private async Task DisplaySettings()
        {
            

            dataMaps = new ObservableCollection<DataMap>(SettingsController.psSettings.dataMaps);
            dataFilters = new ObservableCollection<DataFilter>(SettingsController.psSettings.dataFilters);
            strutRules = new ObservableCollection<StrutRule>(SettingsController.psSettings.strutRules);
            endConditions = new ObservableCollection<EndCondition>(SettingsController.psSettings.endConditions);
            cloudDataMaps = new ObservableCollection<CloudDataMap>(SettingsController.psSettings.cloudDataMaps);
            branchKeywords = new ObservableCollection<BranchKeyword>(SettingsController.psSettings.branchKeywords);
            teeKeywords = new ObservableCollection<TeeKeyword>(SettingsController.psSettings.teeKeywords);


            // ItemsSource is reassigned on each call because the fields above now point at new
            // collections.
            grdDataMap.ItemsSource = dataMaps;
            grdDataFilters.ItemsSource = dataFilters;
            grdStrutRules.ItemsSource = strutRules;
            grdEndConditions.ItemsSource = endConditions;
            grdCloudDataMap.ItemsSource = cloudDataMaps;
            grdBranchExtensions.ItemsSource = branchKeywords;
            grdTeeExtensions.ItemsSource = teeKeywords;
            List<string> propertyList = new List<string>();

            // One sorted list of property names feeds all three property combo boxes. The cloud
            // combo gets its own sorted list from Cloud_Properties.
            propertyList.AddRange(SettingsController.JSON_Properties.OrderBy(x => x).ToList());

            cmbPSProperty.ItemsSource = propertyList;
            cmbFilterProperty.ItemsSource = propertyList;
            cmbStrutProperty.ItemsSource = propertyList;

            List<string> cloudList = new List<string>();

            cloudList.AddRange(SettingsController.Cloud_Properties.OrderBy(x => x).ToList());

            cmbCloudProperty.ItemsSource = cloudList;

            // The filter grid and the strut-count grid share this list. The chosen string is what
            // gets stored in each row's Operation. It is cleared first, as an import shows the
            // settings again.
            operationsList.Clear();
            operationsList.Add("Less Than");
            operationsList.Add("Greater Than");
            operationsList.Add("Equals");
            operationsList.Add("Does Not Equal");
            operationsList.Add("Contains");
            operationsList.Add("Does Not Contain");


            cmbFilterOperations.ItemsSource = operationsList;
            cmbStrutCountOperations.ItemsSource = operationsList;


            standards.Clear();
            standards.Add("in");
            standards.Add("mm");
            cmbStandard.ItemsSource = standards;

            // dockScale is stored as a fraction and shown as a percentage with at most one
            // decimal: 1.25 shows as "125%" and 0.755 as "75.5%". The invariant culture matches
            // the parse in SaveSettings.
            cmbScale.Text = (SettingsController.psSettings.dockScale * 100D).ToString("0.#", CultureInfo.InvariantCulture) + "%";

            ColorTheme = SettingsController.psSettings.colorTheme;

            txtEmail.Text = SettingsController.psSettings.cloudEmail;

            txtPassword.Password = SettingsController.psSettings.cloudPassword;

            txtGTPAPIKey.Text = SettingsController.psSettings.gtpAPIKey;

            chkWeldData.IsChecked = SettingsController.psSettings.captureWeldData;

            chkFittingData.IsChecked = SettingsController.psSettings.captureFittingData;

            chkBendData.IsChecked = SettingsController.psSettings.captureBendData;

            chkSpoolSheets.IsChecked = SettingsController.psSettings.captureSpoolSheets;

            chkLimitToCurrentView.IsChecked = SettingsController.psSettings.limitToCurrentView;

            chkCustomGrouping.IsChecked = SettingsController.psSettings.customGrouping;

            txtCustomParameter.Text = SettingsController.psSettings.customParameter;

            chkRoundUpHangerLengths.IsChecked = SettingsController.psSettings.roundUpHangerLengths;

            // Lengths are shown with at most one decimal, so 12.0 shows as "12". SaveSettings
            // parses this text back, so a value with more decimals is saved rounded to one.
            txtHangerRodLengths.Text = SettingsController.psSettings.hangerRodLengths.ToString("0.#", CultureInfo.InvariantCulture);

            cmbHangerRodLengths.Text = SettingsController.psSettings.hangerRodLengthsUnits.ToString();

            txtHangerStrutLengths.Text = SettingsController.psSettings.hangerStrutLengths.ToString("0.#", CultureInfo.InvariantCulture);

            cmbHangerStrutLengths.Text = SettingsController.psSettings.hangerStrutLengthsUnits.ToString();

            txtStrutLengthFormula.Text = SettingsController.psSettings.strutLengthFormula;

            // The credential check runs only when both an email and a password were stored, and it
            // finishes before the key check starts. Errors from either check are shown but do not
            // stop loading, because every control is already filled by then.
            if (!String.IsNullOrEmpty(txtEmail.Text) && !String.IsNullOrEmpty(txtPassword.Password))
            {
                try
                {
                    await CheckCredentials();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "ZenbeRia Connect: Check Credentials");
                }
            }

            if (!String.IsNullOrEmpty(txtGTPAPIKey.Text))
            {
                try
                {
                    await CheckGTPApiKey();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "ZenbeRia Connect: Check GTP APP Key");
                }
            }
        }

        /// <summary>
        /// Logged-in state. The email and password boxes lock, the button caption becomes "Log Out"
        /// (btnLogin_Click reads that caption to decide what to do), and cloud sync is enabled.
        /// </summary>
        private void ModeRegistered()
        {
            TraceLog.Info("Application Registered to ZenbeRia Cloud.");

            txtEmail.IsEnabled = false;
            txtPassword.IsEnabled = false;
            btnLogin.IsEnabled = true;
            btnLogin.Content = "Log Out";
            lblLoginStatus.Visibility = Visibility.Visible;
            
            grpCloudSync.IsEnabled = true;
            btnUpdateLinkedData.IsEnabled = true;

            txtRegistrationLink.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Busy state used while CheckCredentials waits. Every login control and the cloud sync
        /// actions are disabled, and the status label is hidden but keeps its layout space.
        /// </summary>
        private void ModeCheckRegistration()
        {
            txtEmail.IsEnabled = false;
            txtPassword.IsEnabled = false;
            btnLogin.IsEnabled = false;
            lblLoginStatus.Visibility = Visibility.Hidden;
            grpCloudSync.IsEnabled = false;
            btnUpdateLinkedData.IsEnabled = false;

        }

        /// <summary>
        /// Logged-out state. The "Log In" caption sends the next btnLogin_Click to
        /// CheckCredentials, and cloud sync stays disabled.
        /// </summary>
        private void ModeNotRegistered()
        {
            TraceLog.Info("Application Not Registered to ZenbeRia Cloud.");

            txtEmail.IsEnabled = true;
            txtPassword.IsEnabled = true;
            btnLogin.IsEnabled = true;
            btnLogin.Content = "Log In";
            lblLoginStatus.Visibility = Visibility.Visible;
            grpCloudSync.IsEnabled = false;
            btnUpdateLinkedData.IsEnabled = false;

            txtRegistrationLink.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The "Clear APP Key" caption is the flag that btnCheckGTPAPIKey_Click compares against,
        /// so it must match that string exactly.
        /// </summary>
        private void ModeGTPApiKeyValid()
        {
            TraceLog.Info("Application Registered to TORNENEX.");

            txtGTPAPIKey.IsEnabled = false;
            lblGTPAPIStatus.Content = "APP Key Valid";
            btnCheckGTPAPIKey.Content = "Clear APP Key";
        }

        /// <summary>
        /// Also the reset path used when the user clears the key. The caption goes back to "Check
        /// Key", so the next click validates.
        /// </summary>
        private void ModeGTPApiKeyNotValid()
        {
            TraceLog.Info("Application Not Registered to TORNENEX.");

            txtGTPAPIKey.IsEnabled = true;
            lblGTPAPIStatus.Content = "There was a problem with your APP Key";
            btnCheckGTPAPIKey.Content = "Check Key";
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Starts a process for the link's absolute URI. The event is not marked handled.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
        }


        #endregion

        #region Button Events

        /// <summary>
        /// Writes every control back into psSettings, then persists with
        /// SettingsController.SaveSettings. Data map and cloud map rows need both sides filled, and
        /// keyword rows need a keyword, or they are dropped. Filters, strut rules and end
        /// conditions are kept as entered. Assignments happen in order, so when a later parse
        /// throws, the earlier ones are already in psSettings but the final save is never reached.
        /// </summary>
        private void SaveSettings()
        {
            #region Data Maps

            // Where keeps row order, so the order set with the up and down buttons is the order
            // saved. Example: rows (A,X), (empty,Y), (B,Z) save as (A,X), (B,Z).
            List<DataMap> finalDataMap = dataMaps.Where(x => !String.IsNullOrEmpty(x.PS_JSON_Property) && !String.IsNullOrEmpty(x.Project_Property)).ToList();

            SettingsController.psSettings.dataMaps = finalDataMap;

            #endregion

            #region Data Filters

            List<DataFilter> finalDataFilters = dataFilters.ToList();

            SettingsController.psSettings.dataFilters = finalDataFilters;

            #endregion

            #region Strut Rules

            List<StrutRule> finalStrutRules = strutRules.ToList();

            SettingsController.psSettings.strutRules = finalStrutRules;

            #endregion

            #region End Cut Conditions

            // dockScale is a fraction, the reverse of the display format: "125%" or "125" both
            // become 1.25. Text that is not a number throws FormatException, which btnOK_Click
            // shows.
            SettingsController.psSettings.dockScale = Convert.ToDouble(cmbScale.Text.Replace("%", ""), CultureInfo.InvariantCulture) / 100D;

            SettingsController.psSettings.colorTheme = ColorTheme;

            List<EndCondition> finalEndConditions = endConditions.ToList();

            SettingsController.psSettings.endConditions = finalEndConditions;

            #endregion

            #region Cloud Credentials

            SettingsController.psSettings.cloudEmail = txtEmail.Text;

            SettingsController.psSettings.cloudPassword = txtPassword.Password;

            SettingsController.psSettings.gtpAPIKey = txtGTPAPIKey.Text;

            #endregion

            #region Model Capture Options

            // IsChecked is nullable; the cast reads it as a plain bool.
            SettingsController.psSettings.captureWeldData = (bool)chkWeldData.IsChecked;

            SettingsController.psSettings.captureFittingData = (bool)chkFittingData.IsChecked;

            SettingsController.psSettings.captureBendData = (bool)chkBendData.IsChecked;

            SettingsController.psSettings.captureSpoolSheets = (bool)chkSpoolSheets.IsChecked;

            SettingsController.psSettings.limitToCurrentView = (bool)chkLimitToCurrentView.IsChecked;

            SettingsController.psSettings.customGrouping = (bool)chkCustomGrouping.IsChecked;

            SettingsController.psSettings.customParameter = txtCustomParameter.Text;

            #endregion

            #region Hanger Prefabs

            SettingsController.psSettings.roundUpHangerLengths = (bool)chkRoundUpHangerLengths.IsChecked;

            // Parsed with the invariant culture to match the display format. An empty box, or text
            // with two dots such as "1.2.3", throws FormatException, which btnOK_Click shows.
            SettingsController.psSettings.hangerRodLengths = Convert.ToDouble(txtHangerRodLengths.Text, CultureInfo.InvariantCulture);

            // Only the exact text "mm" maps to Millimeters. Any other text, including an empty
            // box, saves as Inches.
            SettingsController.psSettings.hangerRodLengthsUnits = (cmbHangerRodLengths.Text == "mm" ? SydaNo.enum_Units.Millimeters : SydaNo.enum_Units.Inches);

            SettingsController.psSettings.hangerStrutLengths = Convert.ToDouble(txtHangerStrutLengths.Text, CultureInfo.InvariantCulture);

            SettingsController.psSettings.hangerStrutLengthsUnits = (cmbHangerStrutLengths.Text == "mm" ? SydaNo.enum_Units.Millimeters : SydaNo.enum_Units.Inches);

            SettingsController.psSettings.strutLengthFormula = txtStrutLengthFormula.Text;


            #endregion

            #region Cloud Sync

            List<CloudDataMap> finalCloudDataMap = cloudDataMaps.Where(x => !String.IsNullOrEmpty(x.Cloud_Property) && !String.IsNullOrEmpty(x.Project_Property)).ToList();

            SettingsController.psSettings.cloudDataMaps = finalCloudDataMap;

            #endregion

            #region Branch/Tee Filters

            List<BranchKeyword> finalBranchKeywords = branchKeywords.Where(x => !String.IsNullOrEmpty(x.Keyword)).ToList();

            List<TeeKeyword> finalTeeKeywords = teeKeywords.Where(x => !String.IsNullOrEmpty(x.Keyword)).ToList();

            SettingsController.psSettings.branchKeywords = finalBranchKeywords;

            SettingsController.psSettings.teeKeywords = finalTeeKeywords;

            #endregion
          

            // Reached only when every parse above succeeded.
            SettingsController.SaveSettings();
           
        }
       
        /// <summary>
        /// Focuses and selects a grid cell on a single click.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;
            // A cell that is already editing is left alone. The event is not marked handled, so
            // after the focus and selection the click still reaches the cell.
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
      
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only FormatException is caught here; any other exception from SaveSettings
                // leaves this handler.
                this.SaveSettings();
            }
            catch (FormatException ex)
            {
                // A scale or length that is not a number keeps the dialog open to be corrected.
                MessageBox.Show(ex.Message, "ZenbeRia Connect: Save Settings");
                return;
            }

            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without SaveSettings, so added or removed rows and control values are not
            // copied into psSettings.
            Close();
        }

        /// <summary>
        /// Only marks the instance disposed; a repeat call does nothing, and no resources are
        /// released here.
        /// </summary>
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

        #endregion

        #region Grids

        #region Data Mapping

        private void btnAddMapping_Click(object sender, RoutedEventArgs e)
        {
            // The new empty row appears in the grid through the collection's change notification.
            // SaveSettings drops it if either property is still empty.
            dataMaps.Add(new DataMap());
        }

      

        #endregion

        #region Data Filters

        private void btnAddFilter_Click(object sender, RoutedEventArgs e)
        {
            // Filters are saved as entered, so an empty row added here is kept on save.
            dataFilters.Add(new DataFilter());
        }

       

        #endregion

        #region Strut Rules

        private void btnAddStrutRule_Click(object sender, RoutedEventArgs e)
        {
            // Strut rules are saved as entered, with no filtering of empty rows.
            strutRules.Add(new StrutRule());
        }

      

        #endregion

        #region Branch Keywords

        private void btnAddKeyword_Click(object sender, RoutedEventArgs e)
        {
            // Dropped on save unless a keyword is typed; the same holds for tee keywords.
            branchKeywords.Add(new BranchKeyword());
        }

        private void btnAddTeeKeyword_Click(object sender, RoutedEventArgs e)
        {
            teeKeywords.Add(new TeeKeyword());
        }

        #endregion

        #region End Conditions

        private void btnAddCondition_Click(object sender, RoutedEventArgs e)
        {
            endConditions.Add(new EndCondition());
        }

        private void btnDeleteFilter_Click(object sender, RoutedEventArgs e)
        {
            // Each row's delete button has the row's item as its DataContext, and that item names
            // the entry to remove. The same holds for the other delete and move handlers.
            DataFilter item = (sender as FrameworkElement).DataContext as DataFilter;

            dataFilters.Remove(item);

            grdDataFilters.Items.Refresh();
        }

        private void btnDeleteStrutRule_Click(object sender, RoutedEventArgs e)
        {
            StrutRule item = (sender as FrameworkElement).DataContext as StrutRule;

            strutRules.Remove(item);

            grdStrutRules.Items.Refresh();
        }

        private void btnDeleteParameter_Click(object sender, RoutedEventArgs e)
        {
            DataMap item = (sender as FrameworkElement).DataContext as DataMap;

            dataMaps.Remove(item);

            grdDataMap.Items.Refresh();
        }

        private void btnDeleteCondition_Click(object sender, RoutedEventArgs e)
        {
            EndCondition item = (sender as FrameworkElement).DataContext as EndCondition;

            endConditions.Remove(item);

            grdEndConditions.Items.Refresh();
        }

        private void btnDeleteKeyword_Click(object sender, RoutedEventArgs e)
        {
            BranchKeyword item = (sender as FrameworkElement).DataContext as BranchKeyword;

            branchKeywords.Remove(item);

            grdBranchExtensions.Items.Refresh();
        }

        private void btnDeleteTeeKeyword_Click(object sender, RoutedEventArgs e)
        {
            TeeKeyword item = (sender as FrameworkElement).DataContext as TeeKeyword;

            teeKeywords.Remove(item);

            grdTeeExtensions.Items.Refresh();
        }

        #endregion

        #region Cloud

        /// <summary>
        /// Validates the typed credentials against the cloud service and sets the login controls to
        /// match. The busy mode is set first, so no second login can start while the call runs.
        /// </summary>
        private async Task CheckCredentials()
        {
            TraceLog.Info("Checking ZenbeRia Cloud Credentials.");

            string message = string.Empty;
            accountSpinner.Visibility = Visibility.Visible;
            ModeCheckRegistration();

            // Values are read here because the check itself runs on a thread pool thread through
            // Task.Run, where the controls cannot be read.
            string email = txtEmail.Text;
            string pass = txtPassword.Password;

            bool registered = false;

            try
            {
                TraceLog.Info("Running Cloud Controller; Check Credentials.");

                // The out value is written inside the lambda and read after the await.
                registered = await Task.Run(() => CloudController.CheckCredentials(email, pass, out message));

            }
            catch (Exception ex)
            {
                TraceLog.Error(ex.Message, ex);
            }

            // A call that throws leaves registered false and message empty, so the user sees
            // "Login Failed" and the logged-out mode.
            if (String.IsNullOrEmpty(message))
            {
                message = "Login Failed";
            }

            TraceLog.Info($"Registration response: {registered}. {message}");

            if (registered)
            {
                ModeRegistered();
            }
            else
            {
                ModeNotRegistered();
            }

            accountSpinner.Visibility = Visibility.Hidden;

            // Set after the mode change so that the server's message, or the fallback, is the text
            // shown.
            lblLoginStatus.Content = message;
        }

        /// <summary>
        /// The button does two things. The "Log Out" caption set by ModeRegistered means clear the
        /// stored credentials. Any other caption means try to log in, which needs both fields
        /// filled.
        /// </summary>
        private async void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (btnLogin.Content.ToString() == "Log Out")
            {
                string message = String.Empty;


                TraceLog.Info("ZenbeRia Cloud: Clear Credentials.");
                CloudController.ClearCredentials(out message);

                lblLoginStatus.Content = message;
                // Only the password is cleared; the email stays for the next login.
                txtPassword.Password = String.Empty;
                ModeNotRegistered();
            }
            else
            {
                if (!String.IsNullOrEmpty(txtEmail.Text) && !String.IsNullOrEmpty(txtPassword.Password))
                {
                    await CheckCredentials();
                }
            }
        }

        #endregion

        #region Settings Import/Export

        private async void btnImportSettings_Click(object sender, RoutedEventArgs e)
        {
            // DisplaySettings then reloads the dialog from psSettings, replacing the grid
            // collections and rechecking the stored credentials and key.
            SettingsController.ImportSettings();

            await DisplaySettings();
        }

        private void btnExportSettings_Click(object sender, RoutedEventArgs e)
        {
                       
            // Called without SaveSettings, so current dialog edits are not copied into psSettings
            // first.
            SettingsController.ExportSettings();
        }


        #endregion

        private async void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the password box acts like Log In, with the same requirement that both
            // fields are filled.
            if (e.Key == Key.Return)
            {
                if (!String.IsNullOrEmpty(txtEmail.Text) && !String.IsNullOrEmpty(txtPassword.Password))
                {
                    await CheckCredentials();
                }
            }
        }

        private void btnUpdateLinkedData_Click(object sender, RoutedEventArgs e)
        {
            // Runs only when the grid has at least one row, even an incomplete one. The
            // credentials and filtered maps are written straight into psSettings without
            // persisting, so the sync uses what the dialog shows now.
            if (cloudDataMaps.Any())
            {
                SettingsController.psSettings.cloudEmail = txtEmail.Text;
                SettingsController.psSettings.cloudPassword = txtPassword.Password;
                
                List<CloudDataMap> finalDataMap = cloudDataMaps.Where(x => !String.IsNullOrEmpty(x.Cloud_Property) && !String.IsNullOrEmpty(x.Project_Property)).ToList();

                SettingsController.psSettings.cloudDataMaps = finalDataMap;
               
                ZenbeRia.Utilities.ModelDataSyncUtility.CloudDataSync();
            }
        }

        private void btnAddCloudMapping_Click(object sender, RoutedEventArgs e)
        {
            cloudDataMaps.Add(new CloudDataMap());
        }

        private void btnDeleteCloudParameter_Click(object sender, RoutedEventArgs e)
        {
            CloudDataMap item = (sender as FrameworkElement).DataContext as CloudDataMap;

            cloudDataMaps.Remove(item);

            grdCloudDataMap.Items.Refresh();
        }

        #endregion
        private void txtRoundUpHangerLengths_LostFocus(object sender, RoutedEventArgs e)
        {
            // Strips every character except digits and the dot when a length box loses focus.
            // Example: "12 in" becomes "12" and "-3.5" becomes "3.5"; "1.2.3" stays as typed and
            // later fails the parse in SaveSettings.
            char[] numericChars = "0123456789.".ToCharArray();
            string correctedText = new string((sender as TextBox).Text.Where(c => numericChars.Any(n => n == c)).ToArray());
            (sender as TextBox).Text = correctedText;
        }

        private void chkCustomGrouping_Unchecked(object sender, RoutedEventArgs e)
        {
            // The custom parameter field is usable only while custom grouping is checked.
            grdCustomParameter.IsEnabled = false;
        }

        private void chkCustomGrouping_Checked(object sender, RoutedEventArgs e)
        {
            grdCustomParameter.IsEnabled = true;
        }

        private void btnParameterUp_Click(object sender, RoutedEventArgs e)
        {
            DataMap item = (sender as FrameworkElement).DataContext as DataMap;

            // Swaps the row with the one above it. The top row, at index 0, stays in place.
            int index = dataMaps.IndexOf(item);

            if (index > 0)
            {
                dataMaps.Move(index, index - 1);
            }
        }
        private void btnParameterDown_Click(object sender, RoutedEventArgs e)
        {
            DataMap item = (sender as FrameworkElement).DataContext as DataMap;

            int index = dataMaps.IndexOf(item);

            // The last row, at index Count - 1, cannot move further down.
            if (index < dataMaps.Count - 1)
            {
                dataMaps.Move(index, index + 1);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the bound properties above. A handler that throws is logged,
        /// using its inner exception when there is one, and is not rethrown, so a setter does not
        /// fail because of a binding.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }

            }
            catch (Exception ex)
            {
                Exception logged = ex.InnerException ?? ex;
                TraceLog.Error(logged.Message, logged);
            }
        }

        private async void btnCheckGTPAPIKey_Click(object sender, RoutedEventArgs e)
        {
            // The caption tells which action the button performs: after a valid key it clears,
            // otherwise it checks. Clearing only unlocks the box and resets the caption; the key
            // text stays there for editing.
            if (btnCheckGTPAPIKey.Content.ToString() == "Clear APP Key") 
            { 
                ModeGTPApiKeyNotValid();

                // Replaces the error text that ModeGTPApiKeyNotValid just set.
                lblGTPAPIStatus.Content = "Enter TORNENEX APP Key";
            }
            else
            { 
                await CheckGTPApiKey();
            }
        }

        /// <summary>
        /// Validates the key through the utility's CheckAppKey, awaited directly and not through
        /// Task.Run. An empty box returns early with a status message and makes no call.
        /// </summary>
        private async Task CheckGTPApiKey()
        {
            // Cleared first so that an old result is not shown while the check runs.
            lblGTPAPIStatus.Content = "";

            if (String.IsNullOrEmpty(txtGTPAPIKey.Text))
            {
                lblGTPAPIStatus.Content = "Incomplete APP Key";
                return;
            }
            // The spinner is shown only once a non-empty key is about to be checked, and it is
            // collapsed after the result sets the mode.
            gtpAPIKeySpinner.Visibility = Visibility.Visible;

            bool isRegistered = await ZenbeRia.Utilities.TorneNexAPIUtility.CheckAppKey(txtGTPAPIKey.Text);

            if (isRegistered)
            {
                ModeGTPApiKeyValid();
            }
            else
            {
                ModeGTPApiKeyNotValid();
            }

            gtpAPIKeySpinner.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}
