/*
 * Implementers take an integer order ID and expose SpecialOrderLoaded for subscribers.
 */
namespace DeliveryMaster.Controls
{
    public interface ISpecialOrderLoader
    {
        void LoadSpecialOrder(int orderID);
        event OnSpecialOrderLoaded SpecialOrderLoaded;
    }
}
