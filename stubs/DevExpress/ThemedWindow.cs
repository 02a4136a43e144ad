// Stand-in for the DevExpress WPF controls that ZenbeRia's views derive from: not DevExpress's code.
// On Windows the real DevExpress assemblies take its place.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// A plain WPF window where DevExpress draws a themed one.
    /// </summary>
    public class ThemedWindow : Window
    {
    }

    /// <summary>
    /// Holds the name of the theme the program's windows use.
    /// </summary>
    public static class ApplicationThemeHelper
    {
        public static string ApplicationThemeName { get; set; }
    }
}
