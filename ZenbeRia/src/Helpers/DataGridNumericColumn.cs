/*
 * Limits a grid column's edit box to text that still reads as a number after each keystroke.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenbeRia.Helpers
{
    /// <summary>
    /// A text column that takes numbers only.
    /// </summary>
    public class DataGridNumericColumn : DataGridTextColumn
    {
        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            // Removing before adding keeps at most one handler on the element, however often the
            // same element is prepared for editing.
            editingElement.PreviewTextInput -= OnPreviewTextInput;
            editingElement.PreviewTextInput += OnPreviewTextInput;
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        private static void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string text = ((TextBox)sender).Text + e.Text;
            // With "12" in the box, typing "a" tests "12a", which fails, so Handled drops the key;
            // a lone "-" or "." is tested as "-0" or ".0", so a number may start with either.
            e.Handled = !decimal.TryParse(text == "-" || text == "." ? text + "0" : text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out _);
        }
    }
}
