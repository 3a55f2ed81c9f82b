using System.Windows.Controls.Primitives;

namespace DeliveryMaster.Controls
{
    /// <summary>Keeps a floating panel (a popup) and closes it.</summary>
    public class FloatingPanelLayoutManager
    {
        private readonly Popup popup;

        public FloatingPanelLayoutManager(Popup popup)
        {
            this.popup = popup;
        }

        public void ClosePopup()
        {
            popup.IsOpen = false;
        }
    }
}
