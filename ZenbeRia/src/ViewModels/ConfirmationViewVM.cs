/*
 * Backs a message dialog window. The constructor stores the text, an optional link and the button
 * mode, and chooses an icon path and width from the message type. The view binds its buttons to
 * the commands, each taking the Window as its parameter, and reads Result after the window closes.
 * Yes sets Result true and No sets it false, while the plain close leaves it unchanged, which is
 * false unless Yes ran. Exceptions from opening the link and from change handlers are logged
 * through TraceLog rather than thrown.
 */
using CommunityToolkit.Mvvm.Input;
using FileLogger;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;

namespace ZenbeRia.ViewModels
{
    class ConfirmationViewVM : INotifyPropertyChanged
    {
        private string _message;

        private RelayCommand<Window> closeWindowCommand;

        /// <summary>
        /// Set only in the constructor, so the two visibility properties below are fixed for the
        /// dialog's life and need no change notification.
        /// </summary>
        private bool DisplayYesNo;

        private RelayCommand<Window> noCommand;

        private RelayCommand<Window> yesCommand;

        private RelayCommand openHttpLinkCommand;

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    NotifyPropertyChanged(nameof(Message));
                }
            }
        }

        public string UrlText { get; set; }

        public string UrlPath { get; set; }
        public string DisplayImagePath { get; set; }

        public int DisplayImageWidth { get; set; }

        public bool Result { get; set; }

        public RelayCommand<Window> CloseWindowCommand
        {
            get
            {
                return closeWindowCommand;
            }
        }

        public Visibility CloseButtonVisibility
        {
            get
            {
                // Yes/No mode hides the single close button, and YesNoButtonVisibility returns the
                // exact opposite, so only one set of buttons shows.
                if (DisplayYesNo)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility YesNoButtonVisibility
        {
            get
            {
                if (DisplayYesNo)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        private void CloseWindowCommandExecute(Window window)
        {
            // Null-conditional close: a missing command parameter does nothing rather than
            // throwing.
            window?.Close();
        }

        public RelayCommand<Window> NoCommand
        {
            get
            {
                return noCommand;
            }
        }

        private void NoCommandExecute(Window window)
        {
            Result = false;
            window?.Close();
        }

        public RelayCommand<Window> YesCommand
        {
            get
            {
                return yesCommand;
            }
        }

        private void YesCommandExecute(Window window)
        {
            Result = true;
            window?.Close();
        }

        public RelayCommand OpenHttpLinkCommand
        {
            get
            {
                return openHttpLinkCommand;
            }
        }

        private void OpenHttpLinkCommandExecute()
        {
            // If Process.Start throws for the given UrlPath, the error is logged together with
            // that path and the dialog stays open.
            try
            {
                Process.Start(UrlPath);
            }
            catch (Exception ex)
            {
                TraceLog.Error("Error starting Confirmation View URL: " + UrlPath + " - " + ex.Message, ex);
            }
        }

        public ConfirmationViewVM(string message, MessageType messageType = MessageType.Information, bool displayYesNo = false, string urlText = "", string urlPath = "")
        {
            closeWindowCommand = new RelayCommand<Window>(CloseWindowCommandExecute);

            yesCommand = new RelayCommand<Window>(YesCommandExecute);

            noCommand = new RelayCommand<Window>(NoCommandExecute);

            openHttpLinkCommand = new RelayCommand(OpenHttpLinkCommandExecute);

            Message = message;
            UrlText = urlText;
            UrlPath = urlPath;
            DisplayYesNo = displayYesNo;

            // Default width for icon message types. The Information case overrides it to zero, and
            // any type not listed in the switch keeps 150 with no image path set.
            DisplayImageWidth = 150;

            switch (messageType)
            {
                default:
                    return;
                case MessageType.Information:
                    DisplayImagePath = "";
                    DisplayImageWidth = 0;
                    return;
                case MessageType.Success:
                    DisplayImagePath = "../Resources/CheckMark.png";
                    return;
                case MessageType.Warning:
                    DisplayImagePath = "../Resources/warning.png";
                    return;
                case MessageType.Error:
                    DisplayImagePath = "../Resources/CloseX.png";
                    return;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName = "")
        {
            try
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception ex)
            {
                // Handler exceptions are reported by their inner exception when there is one,
                // otherwise by the exception itself, and are not rethrown to the setter.
                Exception logged = ex.InnerException ?? ex;
                TraceLog.Error(logged.Message, logged);
            }
        }
    }
}
