/*
 * Builds a white horizontal strip of three small glyph buttons for move up, move down and delete.
 * Each click looks up the panel's parent as an IUpDownDeleteController and, if it is one, calls
 * the matching Raise method on it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeliveryMaster.Controls
{
    /// <summary>Content of UpDownDeletePopup: up, down and delete buttons for the popup's item.</summary>
    public class UpDownDeleteControlContent : StackPanel
    {
        public UpDownDeleteControlContent()
        {
            Orientation = Orientation.Horizontal;
            Background = System.Windows.Media.Brushes.White;
            // Buttons are added in call order, so this sequence fixes the order of up, down and
            // delete within the strip.
            AddButton("\u25B2", c => c.RaiseMoveUp());
            AddButton("\u25BC", c => c.RaiseMoveDown());
            AddButton("\u2716", c => c.RaiseDelete());
        }

        /// <summary>
        /// Creates a compact 18 by 16 button with the given glyph and binds its click to one
        /// controller call.
        /// </summary>
        private void AddButton(string text, System.Action<IUpDownDeleteController> action)
        {
            Button button = new Button { Content = text, Width = 18, Height = 16, FontSize = 8, Padding = new Thickness(0) };
            button.Click += (s, e) =>
            {
                // The parent is read at click time, not at construction, so the panel can be
                // attached to its controller after it is built; a missing or non-controller parent
                // makes the click a no-op.
                IUpDownDeleteController controller = Parent as IUpDownDeleteController;
                if (controller != null)
                {
                    action(controller);
                }
            };
            Children.Add(button);
        }
    }
}
