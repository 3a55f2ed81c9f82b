/*
 * Four toolbar image click actions, valued 0 through 3 by default.
 */
namespace DeliveryMaster.Controls
{
    public enum ToolBarImageClickActions
    {
        Add,
        Remove,
        Move,
        Copy
    }
}
