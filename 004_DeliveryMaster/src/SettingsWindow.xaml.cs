using System;
using System.ComponentModel;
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
        private static readonly string[] MainConnectionSettings = { "ServerName", "DatabaseName", "IntegratedSecurity", "UserName", "Password" };

        private bool saved;

        public SettingsWindow()
        {
            InitializeComponent();
            DataContext = Settings.Default;
            Settings.Default.PropertyChanged += Settings_PropertyChanged;
        }

        private void PasswordBox_Loaded(object sender, RoutedEventArgs e)
        {
            PasswordBox box = (PasswordBox)sender;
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
            try
            {
                using (SqlConnection connection = new SqlConnection(App.MainConnectionString()))
                {
                    connection.Open();
                }
                Settings.Default.IsMainConnectionTestSucceed = true;
                MessageBox.Show("Connected to the main database.", Title);
            }
            catch (Exception ex)
            {
                Settings.Default.IsMainConnectionTestSucceed = false;
                MessageBox.Show("No connection to the main database: " + ex.Message, Title);
            }
        }

        private void testOMButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (MySqlConnection connection = new MySqlConnection(Settings.Default.OMConnectionStringProper))
                {
                    connection.Open();
                }
                Settings.Default.IsOMConnectionTestSucceed = true;
                MessageBox.Show("Connected to the order site's database.", Title);
            }
            catch (Exception ex)
            {
                Settings.Default.IsOMConnectionTestSucceed = false;
                MessageBox.Show("No connection to the order site's database: " + ex.Message, Title);
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.Save();
            saved = true;
            DialogResult = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Settings.Default.PropertyChanged -= Settings_PropertyChanged;
            if (!saved)
            {
                Settings.Default.Reload();
            }
        }
    }
}
