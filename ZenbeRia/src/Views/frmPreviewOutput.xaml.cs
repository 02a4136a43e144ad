/*
 * Displays a cut-file JSON string, re-indented, beside a grid of property rows, and closes when
 * its button is clicked.
 */
using DevExpress.Xpf.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using ZenbeRia.Models;

namespace ZenbeRia.Views
{
    /// <summary>
    /// Interaction logic for frmPreviewOutput.xaml: the cut-file JSON, and the property rows that
    /// data maps can use.
    /// </summary>
    public partial class frmPreviewOutput : ThemedWindow, IDisposable
    {
        private bool disposedValue;

        public frmPreviewOutput(string json, List<PropertyValue> partData)
        {
            InitializeComponent();
            // Parsing and reformatting turns compact text such as {"a":1} into indented lines.
            // Text that is not valid JSON throws here, so the window is never built.
            txtOutput.Text = JToken.Parse(json).ToString(Formatting.Indented);
            grdPartData.ItemsSource = partData;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected virtual void Dispose(bool disposing)
        {
            // Dispose only records that it ran. Nothing else is released.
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
    }
}
