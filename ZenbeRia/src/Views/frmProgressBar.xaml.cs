/*
 * Processes model objects one at a time on a BackgroundWorker while the window shows a progress
 * bar and a count. The constructor starts the worker. DoWork walks a static list of
 * PS_JSON_Controller, runs each item on a task it waits for, reports a percentage and updates the
 * message through the Dispatcher. The isCanceled flag, set by the Cancel button or by closing the
 * window, ends the run with DialogResult false. A full run ends with DialogResult true, and an
 * exception is logged and shown in RunWorkerCompleted. Setting DialogResult needs the window to be
 * shown with ShowDialog.
 */
using ZenbeRia.Controllers;
using FileLogger;
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;

namespace ZenbeRia.Views
{
    /// <summary>
    /// Interaction logic for frmProgressBar.xaml
    /// </summary>
    public partial class frmProgressBar : DevExpress.Xpf.Core.ThemedWindow, IDisposable
    {
        private bool disposedValue;
        private string _mode;
        /// <summary>
        /// Set on the UI thread by Cancel or by closing the window. The worker reads it only before
        /// each item, so the item in progress always finishes.
        /// </summary>
        private bool isCanceled;
        public frmProgressBar(string mode)
        {
            InitializeComponent();
            _mode = mode;
            BackgroundWorker _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += BackgroundWorker_DoWork;
            _backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            _backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            Closing += (sender, e) => isCanceled = true; // closed from the title bar: the work stops too
            _backgroundWorker.WorkerReportsProgress = true;

            if (!_backgroundWorker.IsBusy)
            {
                _backgroundWorker.RunWorkerAsync();
            }
        }

        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // The mode string picks which static list is walked. Any other value processes nothing
            // and goes straight to the successful close.
            switch (_mode)
            {
                case "Spools":
                    {
                        int max = PS_JSON_Controller.selectedAssemblies.Count;
                        for (int i = 0; i < max; i++)
                        {
                            if (isCanceled)
                            {                            
                                // A cancel shows this message for two seconds, then setting
                                // DialogResult to false closes the dialog. The return skips the
                                // successful close at the end.
                                Dispatcher.Invoke(new Action(() => { this.txtMessage.Text = "Canceled by user."; }));
                                Thread.Sleep(2000);
                                Dispatcher.Invoke(new Action(() => { this.DialogResult = false; }));
                                return;
                            }
                            else
                            {
                                // Reports the share done once this item is finished, but it is
                                // raised before the item runs. Decimal keeps the division from
                                // truncating: with max 4, i 0 gives 25 and i 3 gives 100.
                                worker.ReportProgress((int)((((decimal)i + 1) / (decimal)max) * 100));
                                // Waiting also keeps i unchanged while the lambda that captured it
                                // runs. An exception thrown there comes back wrapped in an
                                // AggregateException and ends the worker.
                                System.Threading.Tasks.Task.Run(() => { PS_JSON_Controller.ProcessAssemblyElement(PS_JSON_Controller.selectedAssemblies[i]); })
                           .Wait(); // each object is done before the next one starts
                                this.Dispatcher.Invoke(() =>
                                {                                
                                    txtMessage.Text = $"Processing {i + 1} of {max}";
                                });
                            }
                        }
                    }
                    break;
                case "Selection":
                    {
                        int max = PS_JSON_Controller.selectedElements.Count;
                        for (int i = 0; i < max; i++)
                        {
                            if (isCanceled)
                            {
                                Dispatcher.Invoke(new Action(() => { this.txtMessage.Text = "Canceled by user."; }));
                                Thread.Sleep(2000);
                                Dispatcher.Invoke(new Action(() => { this.DialogResult = false; }));
                                return;
                            }
                            else
                            {
                                worker.ReportProgress((int)((((decimal)i + 1) / (decimal)max) * 100));
                                System.Threading.Tasks.Task.Run(() => { PS_JSON_Controller.ProcessSelectedElement(PS_JSON_Controller.selectedElements[i]); })
                           .Wait(); // each object is done before the next one starts
                                this.Dispatcher.Invoke(() =>
                                {                                
                                    txtMessage.Text = $"Processing {i + 1} of {max}";
                                });
                            }
                        }
                    }
                    break;

                default:
                    break;
            }

                // Reached after every item finishes without a cancel, or at once for an unknown
                // mode.
                this.Dispatcher.Invoke(() =>
                {
                    this.DialogResult = true;
                    this.Close();                   
                });
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed object ends the work: its error is shown and the dialog closes. After the
            // window was closed by the user, nothing is left to show.
            if (e.Error != null && !isCanceled)
            {
                // GetBaseException unwraps the AggregateException from Wait to reach the
                // processing error itself.
                Exception error = e.Error.GetBaseException();
                TraceLog.Error(error.Message, error);
                MessageBox.Show(error.Message, "Create ZenbeRia Part");
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// ReportProgress raises this on the UI thread, so the bar can be set directly.
        /// </summary>
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressBar.Value = e.ProgressPercentage;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            isCanceled = true;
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
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
