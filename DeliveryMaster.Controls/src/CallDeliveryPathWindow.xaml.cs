using System;
using System.Windows;

namespace DeliveryMaster.Controls
{
    /// <summary>Shows the delivery path page whose address is the window's DataContext.</summary>
    public partial class CallDeliveryPathWindow : Window
    {
        public CallDeliveryPathWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            pathWebBrowser.Navigate(new Uri(DataContext.ToString()));
        }
    }
}
