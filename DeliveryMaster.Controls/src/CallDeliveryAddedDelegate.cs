/*
 * Handler signature for a call-delivery-added event, receiving CallDeliveryEventArgs.
 */
namespace DeliveryMaster.Controls
{
    public delegate void CallDeliveryAddedDelegate(object sender, CallDeliveryEventArgs e);
}
