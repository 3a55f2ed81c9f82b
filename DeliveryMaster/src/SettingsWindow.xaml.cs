/*
 * Binds the window to the shared Settings.Default object and keeps two test flags in step with it.
 * A change to any main-connection field or to OMConnectionString clears the matching flag, and
 * each Test button sets that flag from one attempt to open the connection. Password boxes are
 * synced by hand, using their Tag as the setting name. Closing the window unsubscribes from the
 * settings and, unless OK saved them first, reloads them so the edits are dropped.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DeliveryMaster.Properties;
using MySql.Data.MySqlClient;

namespace DeliveryMaster
{
    /// <summary>
    /// Edits the settings: OK saves them, Cancel drops the changes. The Test buttons try the main
    /// database and the order site's database; changing a connection clears its test result.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Setting names whose change clears IsMainConnectionTestSucceed. They are compared with
        /// the PropertyName of PropertyChanged, so they must match the setting property names
        /// exactly.
        /// </summary>
        private static readonly string[] MainConnectionSettings = { "ServerName", "DatabaseName", "IntegratedSecurity", "UserName", "Password" };

        /// <summary>
        /// Only OK sets this, so Window_Closing can tell a save apart from any other way of
        /// closing.
        /// </summary>
        private bool saved;

        public SettingsWindow()
        {
            InitializeComponent();
            DataContext = Settings.Default;
            // Settings.Default outlives the window, so this handler has to be removed when the
            // window closes, as Window_Closing does.
            Settings.Default.PropertyChanged += Settings_PropertyChanged;
        }

        private void PasswordBox_Loaded(object sender, RoutedEventArgs e)
        {
            PasswordBox box = (PasswordBox)sender;
            // Detaching the handler while the stored value is written into the box keeps the load
            // from writing the same value back into the settings. The box's Tag must hold a
            // setting name.
            box.PasswordChanged -= PasswordBox_PasswordChanged;
            box.Password = (string)Settings.Default[(string)box.Tag];
            box.PasswordChanged += PasswordBox_PasswordChanged;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox box = (PasswordBox)sender;
            Settings.Default[(string)box.Tag] = box.Password;
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MainConnectionSettings.Contains(e.PropertyName))
            {
                Settings.Default.IsMainConnectionTestSucceed = false;
            }
            else if (e.PropertyName == "OMConnectionString")
            {
                Settings.Default.IsOMConnectionTestSucceed = false;
            }
        }

        private void testMainButton_Click(object sender, RoutedEventArgs e)
        {
            // The result is stored even on failure, so a failed test also clears a flag that an
            // earlier success had set.
            Settings.Default.IsMainConnectionTestSucceed = TryOpen(() => new SqlConnection(App.MainConnectionString()), "the main database");
        }

        private void testOMButton_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.IsOMConnectionTestSucceed = TryOpen(() => new MySqlConnection(Settings.Default.OMConnectionStringProper), "the order site's database");
        }

        /// <summary>Opens the connection once and tells the user whether it worked; a bad connection string fails too.</summary>
        private bool TryOpen(Func<DbConnection> connect, string database)
        {
            try
            {
                using (DbConnection connection = connect())
                {
                    // Opening the connection is the whole test. The using block closes it right
                    // away, so nothing stays open after a success.
                    connection.Open();
                }
                MessageBox.Show("Connected to " + database + ".", Title);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("No connection to " + database + ": " + ex.Message, Title);
                return false;
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Both steps must come before DialogResult: setting DialogResult closes the window,
            // and Window_Closing must already see saved as true, or it would reload the settings
            // and drop the values.
            Settings.Default.Save();
            saved = true;
            DialogResult = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Settings.Default.PropertyChanged -= Settings_PropertyChanged;
            if (!saved)
            {
                // Reload rereads the stored values and discards every edit made in the window,
                // including test flags set while it was open.
                Settings.Default.Reload();
            }
        }
    }
}
