/*
 * Groups move-up, move-down and delete triggers behind one interface for controls.
 */
namespace DeliveryMaster.Controls
{
    public interface IUpDownDeleteController
    {
        void RaiseMoveUp();
        void RaiseMoveDown();
        void RaiseDelete();
    }
}
