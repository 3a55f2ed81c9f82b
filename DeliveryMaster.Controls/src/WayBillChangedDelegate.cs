/*
 * Handler signature for waybill change events, taking WayBillChangedEventArgs.
 */
namespace DeliveryMaster.Controls
{
    public delegate void WayBillChangedDelegate(object sender, WayBillChangedEventArgs e);
}
