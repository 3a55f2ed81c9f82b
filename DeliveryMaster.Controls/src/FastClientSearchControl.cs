/*
 * Builds a small popup UI in code: a close button docked right and an AutoCompleteTextBox filling
 * the rest, inside a gray border. The box shows each client by ClientName. Its ApplyFilter is
 * passed on as ClientChanged only when SelectedItem is a Client. Escape in the box and the X
 * button both raise Close. The owner attaches the search handlers through the AutoCompleteTextBox
 * property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// Content of the "add recipient" popup: a client search box and a close button. ClientChanged is
    /// raised, with the search box as sender, when a client is picked.
    /// </summary>
    public class FastClientSearchControl : UserControl
    {
        public FastClientSearchControl()
        {
            AutoCompleteTextBox = new AutoCompleteTextBox { DisplayMemberPath = "ClientName", Margin = new Thickness(2) };
            AutoCompleteTextBox.ApplyFilter += (s, e) =>
            {
                // ApplyFilter also fires on Enter with nothing picked. The type check skips the
                // event when SelectedItem is null or not a Client.
                if (AutoCompleteTextBox.SelectedItem is Client && ClientChanged != null)
                {
                    ClientChanged(AutoCompleteTextBox, e);
                }
            };
            AutoCompleteTextBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    // Escape here asks the owner to close the whole popup. The box itself only
                    // closes its own match list on Escape.
                    RaiseClose();
                }
            };
            Button closeButton = new Button { Content = "X", Width = 22, Margin = new Thickness(2) };
            closeButton.Click += (s, e) => RaiseClose();

            DockPanel panel = new DockPanel { Background = System.Windows.Media.Brushes.White };
            // The docked button must be added before the text box, because the last child fills
            // the remaining space.
            DockPanel.SetDock(closeButton, Dock.Right);
            panel.Children.Add(closeButton);
            panel.Children.Add(AutoCompleteTextBox);
            Content = new Border { BorderBrush = System.Windows.Media.Brushes.Gray, BorderThickness = new Thickness(1), Child = panel };
        }

        public event RoutedEventHandler Close;

        public event RoutedEventHandler ClientChanged;

        public AutoCompleteTextBox AutoCompleteTextBox { get; private set; }

        private void RaiseClose()
        {
            if (Close != null)
            {
                Close(this, new RoutedEventArgs());
            }
        }
    }
}
