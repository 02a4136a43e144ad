/*
 * Holds the application's settings in one static object and moves it between memory, a single-line
 * JSON file in the local documents folder, and user-chosen import and export files. The stored
 * cloud password is encrypted through APEXController on save and decrypted on load with the key
 * and salt returned here, so both directions must use the same pair. Saving always works on a JSON
 * round-trip copy, so the in-memory settings keep the plain password and exports can blank
 * credentials without touching them. It also applies the color theme and opens the settings
 * dialog.
 */
using ZenbeRia.Helpers;
using ZenbeRia.Models;
using ZenbeRia.Properties;
using ZenbeRia.Views;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using DevExpress.Xpf.Core;
using Newtonsoft.Json;
using FileLogger;

namespace ZenbeRia.Controllers
{
    public class SettingsController
    {
        /// <summary>
        /// Shared by the whole program. GetSettings and ImportSettings replace the instance rather
        /// than editing it, so references taken earlier keep the old values.
        /// </summary>
        public static PSSettings psSettings { get; set; } = new PSSettings();

        internal static string[] JSON_Properties { get; } = new string[] { "OuterDiameter", "WallThickness", "NominalSize", "DesignGroup", "Length", "Notes", "MaterialType", "Name", "Job", "Customer", "PartSpoolID", "PipeEndPrep", "EndPrep1", "EndPrep2", "SpoolSheet", "Template", "CustomField1", "CustomField2", "CustomField3", "CustomField4", "CustomField5", "RodDiameter1", "RodLength1", "RodDiameter2", "RodLength2", "StrutSize", "StrutLength", "ElbowMitered", "ElbowSegments", "ElbowAngle", "BentElbow", "BentElbowLength" };
        internal static string[] Cloud_Properties { get; } = new string[] { "Complete", "Status", "Comment", "LastUpdated" };

        /// <summary>
        /// SaveSettings and GetSettings both take the key from here, so a password encrypted by one
        /// can be decrypted by the other.
        /// </summary>
        internal static string GetPSConnectEncryptionKey()
        {
            return "YOUR_ENCRYPTION_KEY";
        }

        internal static byte[] GetPSConnectEncryptionSalt()
        {
            return new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        }

        public static bool SaveSettings()
        {
            TraceLog.Info("Save Settings.");
            // A serialize-deserialize round trip gives an independent copy, so encrypting its
            // password leaves psSettings.cloudPassword unchanged.
            PSSettings encryptedSettings = JsonConvert.DeserializeObject<PSSettings>(JsonConvert.SerializeObject(psSettings));
            if (!string.IsNullOrEmpty(encryptedSettings.cloudPassword))
            {
                encryptedSettings.cloudPassword = APEXController.EncryptString(encryptedSettings.cloudPassword, SettingsController.GetPSConnectEncryptionKey(), SettingsController.GetPSConnectEncryptionSalt());
            }
            bool result = false;
            string outFile = LocalPaths.psDocuments + "\\Settings.txt";

            if (!File.Exists(LocalPaths.psDocuments))
            {
                Directory.CreateDirectory(LocalPaths.psDocuments);
            }

            // When the file is missing, it is created and SaveSettings calls itself once; that
            // second call finds the file, does the writing, and its result is returned.
            if (!File.Exists(outFile))
            {
                System.IO.File.Create(outFile).Close();
                result = SaveSettings();
            }
            else if (File.Exists(outFile))
            {
                // The file is truncated first, so the append-mode writer leaves exactly one JSON
                // line in it.
                File.WriteAllText(outFile, "");
                StreamWriter file = new StreamWriter(outFile, true);
                file.WriteLine(JsonConvert.SerializeObject(encryptedSettings));
                file.Close();
                result = true;
            }
            return result;
        }

        public static void GetSettings()
        {
            try
            {
                TraceLog.Info("Get Settings.");
                string[] lines = new string[1];
                int i = 0;
                string line;
                // A missing file throws here and is swallowed by the empty catch, which leaves
                // psSettings as it was and skips the save.
                using (System.IO.StreamReader file = new System.IO.StreamReader(LocalPaths.psDocuments + "\\Settings.txt"))
                {
                    while ((line = file.ReadLine()) != null)
                    {
                        lines[i] = line;
                        i++;
                    }

                    // Only the first line is used as settings; if it is empty, the current
                    // settings are kept but still saved below.
                    if (!string.IsNullOrEmpty(lines[0]))
                    {
                        psSettings = JsonConvert.DeserializeObject<PSSettings>(lines[0]);
                        if (!string.IsNullOrEmpty(psSettings.cloudPassword))
                        {
                            psSettings.cloudPassword = APEXController.DecryptString(psSettings.cloudPassword, SettingsController.GetPSConnectEncryptionKey(), SettingsController.GetPSConnectEncryptionSalt());
                        }
                    }
                    file.Close();
                }

                // Rewrites the file from the loaded settings and encrypts the password again, so
                // the file matches the current settings shape.
                SaveSettings();
            }
            catch { }
        }

        internal static void ShowSettings(ConnectVersion connectVersion, string softwareVersion)
        {
            TraceLog.Info("Settings Dialog Opened");
            AnalyticsController.SubmitAnalytics("Settings Dialog Opened");

            using (frmSettings frmSettings = new frmSettings(connectVersion, false, softwareVersion))
            {
                WindowInteropHelper helper = new WindowInteropHelper(frmSettings);
                // Makes the process main window the owner of the WPF dialog, so the dialog stays
                // in front of that window while shown modally.
                helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                frmSettings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                frmSettings.ShowDialog();
            }
            // Runs after the dialog closes, so a theme chosen in it takes effect.
            ApplyColorTheme();
        }

        internal static void ApplyColorTheme()
        {
            TraceLog.Info("Setting Theme.");
            // ColorMode is stored whatever its value, but only the exact strings Light and Dark
            // change the theme; any other value leaves the current theme in place.
            Settings.Default.ColorMode = psSettings.colorTheme;
            if (psSettings.colorTheme == "Light")
            {
                ApplicationThemeHelper.ApplicationThemeName = "Office2019Colorful";
            }
            if (psSettings.colorTheme == "Dark")
            {
                ApplicationThemeHelper.ApplicationThemeName = "Office2019Black";
            }
        }

        internal static void ImportSettings()
        {
            TraceLog.Info("Import Settings.");
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    string[] lines = new string[1];
                    int i = 0;
                    string line;
                    using (System.IO.StreamReader file = new System.IO.StreamReader(openFileDialog1.FileName))
                    {
                        while ((line = file.ReadLine()) != null)
                        {
                            lines[i] = line;
                            i++;
                        }

                        if (!string.IsNullOrEmpty(lines[0]))
                        {
                            // The imported line replaces psSettings as it is, with no password
                            // decryption, and stays only in memory until SaveSettings runs.
                            psSettings = JsonConvert.DeserializeObject<PSSettings>(lines[0]);
                        }
                        file.Close();
                    }
                }
                catch { }
            }
        }

        internal static void ExportSettings()
        {
            TraceLog.Info("Export Settings.");
            // Works on a copy, so the blanked email and password never reach psSettings and
            // exported files carry no credentials.
            PSSettings cleanSettings = JsonConvert.DeserializeObject<PSSettings>(JsonConvert.SerializeObject(psSettings));
            cleanSettings.cloudEmail = string.Empty;
            cleanSettings.cloudPassword = string.Empty;

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            saveFileDialog1.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.RestoreDirectory = true;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                if (!File.Exists(saveFileDialog1.FileName))
                {
                    File.Create(saveFileDialog1.FileName).Close();
                }

                if (File.Exists(saveFileDialog1.FileName))
                {
                    // Truncates and then appends, as SaveSettings does, so the file holds one JSON
                    // line.
                    File.WriteAllText(saveFileDialog1.FileName, "");
                    StreamWriter file = new StreamWriter(saveFileDialog1.FileName, true);
                    file.WriteLine(JsonConvert.SerializeObject(cleanSettings));
                    file.Close();
                }
            }
        }
    }
}
