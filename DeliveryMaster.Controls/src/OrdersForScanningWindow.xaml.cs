/*
 * Shows caller-supplied HTML under a date-range caption and lets the user print it through the
 * embedded browser or save the raw HTML to a chosen file. Callers set DateRange and Html before
 * the window loads, because Window_Loaded reads them once.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace DeliveryMaster.Controls
{
    public partial class OrdersForScanningWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of <see cref="OrdersForScanningWindow"/>.
        /// </summary>
        public OrdersForScanningWindow()
        {
            InitializeComponent();
        }

        public string DateRange { get; set; }

        public string Html { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            dateRangeTextBlock.Text = DateRange;
            // The page loads asynchronously; Navigated fires later and enables the buttons.
            reportWebBrowser.NavigateToString(Html);
        }

        private void reportWebBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Both buttons start disabled in the XAML, so print and save are unavailable until the
            // report has loaded.
            saveButton.IsEnabled = printButton.IsEnabled = true;
        }

        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            // Calls the page's global print function, which opens the browser's print dialog for
            // the shown report.
            reportWebBrowser.InvokeScript("print");
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog();
            dlg.FileName = GetTimestamp(DateTime.Now); // Default file name
            dlg.DefaultExt = ".html"; // Default file extension
            dlg.Filter = "HTML pages (.html)|*.html";

            // Show save file dialog box
            bool? result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                string fileName = dlg.FileName;
                try
                {
                    // Any failure to open or write the file is shown in a message box instead of
                    // being thrown. The writer uses the default UTF-8 encoding.
                    using (StreamWriter stream = new StreamWriter(fileName))
                    {
                        stream.Write(Html);
                        stream.Close();
                    }
                }
                catch
                {
                    MessageBox.Show("Unable to save file " + fileName);
                }
            }
        }

        private string GetTimestamp(DateTime value)
        {
            // Runs from four-digit year down to ten-thousandths of a second with digits only, so
            // names sort in time order and hold no invalid file-name characters.
            return value.ToString("yyyyMMddHHmmssffff");
        }
    }
}
