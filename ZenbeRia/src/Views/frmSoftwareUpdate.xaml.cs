/*
 * Shows the installed and the newest version with release date and notes, then downloads the
 * newest installer on request and lets the user save a copy. The download button starts a worker
 * thread that hands DownloadLink to a WebClient writing to filePath under AppData. Progress events
 * update the bar through the Dispatcher, and the completion event disposes the client and, unless
 * the download was cancelled or failed, runs FinishDownload on the UI thread to copy the file.
 * Cancel resets the screen and sets isCanceled, which the next progress event acts on.
 */
using ZenbeRia;
using ZenbeRia.Helpers;
using ZenbeRia.Models;
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace ZenbeRia.Views
{
    /// <summary>
    /// Interaction logic for frmSoftwareUpdate.xaml
    /// </summary>
    public partial class frmSoftwareUpdate : DevExpress.Xpf.Core.ThemedWindow, IDisposable
    {
        private bool disposedValue;
        /// <summary>
        /// Set on the UI thread by the cancel button and read by the progress handler on the
        /// download's event thread; DownloadUpdate clears it for each new download.
        /// </summary>
        private bool isCanceled = false;
        /// <summary>
        /// Set by DownloadUpdate and read later by FinishDownload as the source of the copy.
        /// </summary>
        private string filePath;
        /// <summary>
        /// Whole percent received, 0 to 100, reset to 0 at start, finish and cancel.
        /// </summary>
        public int DownloadProgress = 0;

        private string DownloadLink;
        private string LatestVersion;
        ConnectVersion _connectVersion;
        /// <summary>
        /// Keeps the version text and link from the update record because DownloadUpdate needs them
        /// later.
        /// </summary>
        public frmSoftwareUpdate(SoftwareUpdate version, ConnectVersion connectVersion, string currentVersion)
        {
            InitializeComponent();
            _connectVersion = connectVersion;

            lblCurrentVersion.Content = currentVersion;
            LatestVersion = version.SoftwareVersion.ToString();
            lblLatestVersion.Content = version.SoftwareVersion.ToString();
            lblReleaseDate.Content = version.ReleaseDate;
            txtReleaseNotes.Text = version.ReleaseNotes;
            DownloadLink = version.DownloadLink;
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // Nothing makes this button visible again, so this window starts at most one download.
            btnDownload.Visibility = Visibility.Collapsed;
            progressStack.Visibility = Visibility.Visible;

            DownloadUpdate();
        }

        private void DownloadUpdate()
        {
            DownloadProgress = 0;
            isCanceled = false;

            btnCancel.Visibility = Visibility.Visible;
            btnClose.Visibility = Visibility.Collapsed;

            // Example: with LatestVersion 2.1 the name ends in Installer(2.1).msi, inside a
            // ZenbeRiaConnect_ folder named after _connectVersion's text form; FinishDownload
            // offers the same file name.
            filePath = $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\\ZenbeRiaConnect_{_connectVersion}\\PSConnect{_connectVersion}Installer({LatestVersion}).msi";
            // The new thread has no synchronization context, so the WebClient raises its events on
            // other threads, and the handlers must use the Dispatcher to touch controls.
            System.Threading.Thread Downloader = new System.Threading.Thread(delegate ()
            {
                WebClient Client = new WebClient();
                Client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                Client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadFileCompleted);
                Client.DownloadFileAsync(new Uri(DownloadLink), filePath);
            });
            Downloader.Start();
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // The cancel button only sets the flag, and the transfer stops here at the next
            // progress event; CancelAsync then raises a completion event with Cancelled set.
            if (isCanceled)
            {
                WebClient client = sender as WebClient;
                client.CancelAsync();
                return;
            }

            double bytesIn = double.Parse(e.BytesReceived.ToString());
            double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
            // Example: 512 of 2048 bytes gives 25.0, so the bar shows 25 and the text reads
            // Downloading: 25%.
            double percentage = (bytesIn / totalBytes * 100);
            DownloadProgress = int.Parse(Math.Truncate(percentage).ToString());

            Dispatcher.Invoke(new System.Func<double>(() => ProgressBar.Value = percentage));
            Dispatcher.Invoke(new System.Func<string>(() => txtMessage.Text = "Downloading: " + DownloadProgress.ToString() + "%"));
        }

        private void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // No screen update is needed here because btnCancel_Click already reset it.
            if (e.Cancelled == true)
            {
                WebClient client = sender as WebClient;
                client.Dispose();
            }
            else
            {
                (sender as WebClient).Dispose();
                if (e.Error != null)
                {
                    // a failed download is not offered for saving
                    System.Windows.Forms.MessageBox.Show("There was an issue downloading the software update.");
                    return;
                }
                try
                {
                    // FinishDownload shows a dialog and changes controls, so it must run on the UI
                    // thread; Dispatcher.Invoke rethrows its exceptions, such as a failed copy,
                    // into the catch below.
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        FinishDownload();
                    }));
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("There was an issue downloading the software update.");
                }
            }
        }

        private void FinishDownload()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = $"PSConnect{_connectVersion}Installer({LatestVersion}).msi";
            saveFileDialog.Filter = "msi files (*.msi)|*.msi";
            saveFileDialog.RestoreDirectory = true;

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {                
                // Overwrite is allowed so an existing file chosen in the dialog is replaced; the
                // downloaded file stays under AppData.
                File.Copy(filePath, saveFileDialog.FileName, true);
                txtResult.Text = "Download complete.  Close the application before installing the software update.";
            }
            else
                txtResult.Text = "Operation canceled.";

            // Same reset as btnCancel_Click, leaving the result text and the close button.
            DownloadProgress = 0;
            ProgressBar.Value = 0;
            txtMessage.Text = "";
            txtResult.Visibility = Visibility.Visible;
            progressStack.Visibility = Visibility.Collapsed;
            btnCancel.Visibility = Visibility.Collapsed;
            btnClose.Visibility = Visibility.Visible;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            isCanceled = true;

            DownloadProgress = 0;
            ProgressBar.Value = 0;
            txtMessage.Text = "";
            txtResult.Visibility = Visibility.Visible;
            txtResult.Text = "Operation canceled.";
            progressStack.Visibility = Visibility.Collapsed;
            btnCancel.Visibility = Visibility.Collapsed;
            btnClose.Visibility = Visibility.Visible;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only records that disposal happened, so repeated calls do nothing further.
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
