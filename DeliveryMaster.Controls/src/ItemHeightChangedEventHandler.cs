/*
 * Despite its name, handlers receive ItemSizeChangedEventArgs rather than height-specific
 * arguments.
 */
namespace DeliveryMaster.Controls
{
        public delegate void ItemHeightChangedEventHandler(object sender, ItemSizeChangedEventArgs e);
}
