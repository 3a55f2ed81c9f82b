/*
 * Declares the backing field for the generated CourierName property, initialised empty.
 */
namespace DeliveryMaster.DataModel
{
    public partial class WayBill
    {
        /// <summary>
        /// Starts empty, so a new WayBill returns "" rather than null.
        /// </summary>
        private string _CourierName  = string.Empty;
    }
}
