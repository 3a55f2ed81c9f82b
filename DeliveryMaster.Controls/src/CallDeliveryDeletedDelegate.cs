/*
 * Handler signature for a call-delivery-deleted event, using the same CallDeliveryEventArgs type.
 */
namespace DeliveryMaster.Controls
{
    public delegate void CallDeliveryDeletedDelegate(object sender, CallDeliveryEventArgs e);
}
