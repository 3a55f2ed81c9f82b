/*
 * Handler signature for events that pass SecuredActionEventArgs to subscribers.
 */
namespace DeliveryMaster.Controls
{
    public delegate void SecuredActionDelegate(object sender, SecuredActionEventArgs e);
}
