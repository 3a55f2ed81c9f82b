/*
 * Popup that hosts UpDownDeleteControlContent, placed relative to its target at 16.2 units down
 * with no horizontal shift. It raises MoveUp, MoveDown and Delete through the
 * IUpDownDeleteController Raise methods.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace DeliveryMaster.Controls
{
    public class UpDownDeletePopup : Popup, IUpDownDeleteController
    {
        public event RoutedEventHandler MoveUp;
        public event RoutedEventHandler MoveDown;
        public event RoutedEventHandler Delete;

        public UpDownDeletePopup()
        {
            this.Child = new UpDownDeleteControlContent();
            this.Placement = PlacementMode.Relative;
            this.HorizontalOffset = 0;
            this.VerticalOffset = 16.2;
        }

        public void RaiseMoveUp()
        {
            if (this.MoveUp != null)
            {
                // The popup itself is the sender and the event args are null, so handlers must not
                // read them.
                this.MoveUp(this, null);
            }
        }

        public void RaiseMoveDown()
        {
            if (this.MoveDown != null)
            {
                this.MoveDown(this, null);
            }
        }

        public void RaiseDelete()
        {
            if (this.Delete != null)
            {
                this.Delete(this, null);
            }
        }
    }
}
