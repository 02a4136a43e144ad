using ZenbeRia.ViewModels;
using ZenbeRia.Views;

namespace ZenbeRia.Utilities
{
    internal static class ConfirmationViewUtility
    {
        /// <summary>
        /// Shows the message in a ConfirmationView and returns the choice made: true for Yes.
        /// </summary>
        internal static bool DisplayConfirmationView(string message, MessageType messageType = MessageType.Information, bool displayYesNo = false, string urlText = "", string urlPath = "")
        {
            ConfirmationViewVM viewModel = new ConfirmationViewVM(message, messageType, displayYesNo, urlText, urlPath);
            ConfirmationView view = new ConfirmationView { DataContext = viewModel };
            view.ShowDialog();
            return viewModel.Result;
        }
    }
}
