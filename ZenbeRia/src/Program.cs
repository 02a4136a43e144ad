using System;
using System.Windows;
using Tekla.Structures.Model;
using ZenbeRia.Controllers;
using ZenbeRia.Views;

namespace ZenbeRia
{
    public static class Program
    {
        /// <summary>
        /// The Tekla Structures model the program reads.
        /// </summary>
        internal static Model model { get; set; }

        /// <summary>
        /// The main window of the running program, read on its own thread so that any thread may ask.
        /// </summary>
        internal static frmMain mainForm => Application.Current?.Dispatcher.Invoke(() => Application.Current.MainWindow as frmMain);

        [STAThread]
        public static void Main()
        {
            SettingsController.GetSettings();
            SettingsController.ApplyColorTheme();

            model = new Model();
            if (!model.GetConnectionStatus())
            {
                MessageBox.Show("Tekla Structures must be running with a model open.", "ZenbeRia Connect");
                return;
            }

            new Application().Run(new frmMain());
        }
    }
}
