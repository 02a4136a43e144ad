using DevExpress.Xpf.Core;
using System.Windows;

namespace ZenbeRia.Views
{
    /// <summary>
    /// Interaction logic for ConfirmationView.xaml
    /// </summary>
    public partial class ConfirmationView : ThemedWindow
    {
        public ConfirmationView()
        {
            InitializeComponent();
        }
    }
}
