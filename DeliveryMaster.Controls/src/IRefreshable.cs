/*
 * Lets callers trigger Refresh() on any implementer without knowing its type.
 */
namespace DeliveryMaster.Controls
{
    public interface IRefreshable
    {
        void Refresh();
    }
}
