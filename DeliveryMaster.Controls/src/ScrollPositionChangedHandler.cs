/*
 * Handler signature for scroll position changes, taking ScrollPositionChangedEventArgs.
 */
namespace DeliveryMaster.Controls
{
        public delegate void ScrollPositionChangedHandler(object sender, ScrollPositionChangedEventArgs e);
}
