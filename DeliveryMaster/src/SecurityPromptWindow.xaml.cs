/*
 * Asks for a password and reports the outcome through DialogResult: clicking the button or
 * pressing Return in the box runs Validate, which compares the typed text with CheckPassword and
 * closes the window.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DeliveryMaster
{
    /// <summary>
    /// Interaction logic for SecurityPromptWindow.xaml
    /// </summary>
    public partial class SecurityPromptWindow : System.Windows.Window
    {
        /// <summary>
        /// Assign before ShowDialog to replace the constructor's default.
        /// </summary>
        public string CheckPassword { get; set; }
        public SecurityPromptWindow()
        {
            InitializeComponent();
            CheckPassword = "123";
        }
        private void Validate()
        {
            if (securePasswordBox.Password == CheckPassword)
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show("Password is not valid! Try again");
                // A mismatch still closes the dialog, so retrying means opening it again.
                this.DialogResult = false;
            }
            Close();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Validate();
        }

        private void securePasswordBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key==Key.Return)
            {
                Validate();
            }
        }
    }
}
