/*
 * Reads the release notes embedded in the assembly into the text box when the window is built.
 * When the window closes and the check box is shown and ticked, it stores that choice in the
 * settings so the window is not offered again.
 */
using System.IO;
using System.Windows;
using DeliveryMaster.Properties;

namespace DeliveryMaster
{
    /// <summary>Shows the release notes; at startup it offers not to show them again.</summary>
    public partial class ChangeLogWindow : Window
    {
        public ChangeLogWindow()
        {
            InitializeComponent();
            // If no resource has this name, GetManifestResourceStream returns null and the
            // StreamReader constructor throws.
            using (StreamReader reader = new StreamReader(typeof(ChangeLogWindow).Assembly.GetManifestResourceStream("DeliveryMaster.ChangeLog.txt")))
            {
                changeLogTextBox.Text = reader.ReadToEnd();
            }
        }

        public bool ShowCheckBox
        {
            get { return dontShowCheckBox.Visibility == Visibility.Visible; }
            set { dontShowCheckBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // A ticked box only counts while it is visible.
            if (ShowCheckBox && dontShowCheckBox.IsChecked == true)
            {
                Settings.Default.DontShowChangesWindow = true;
                Settings.Default.Save();
            }
            Close();
        }
    }
}
