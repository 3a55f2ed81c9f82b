/*
 * Abstract base that holds the OnScroll flag for filter condition classes.
 */
namespace DeliveryMaster.DataModel
{
    public abstract class CommonFilterConditionsBase
    {
        public bool OnScroll { get; set; }
    }
}
