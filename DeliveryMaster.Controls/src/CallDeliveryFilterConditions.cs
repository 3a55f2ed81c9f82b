/*
 * Holds call-delivery filter criteria on top of the shared conditions inherited from
 * CommonFilterConditions.
 */
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    public class CallDeliveryFilterConditions : CommonFilterConditions
    {
        #region Public properties

        public bool ShowBeingExecutedOnly { get; set; }

        /// <summary>
        /// As an int, Number stays zero until it is assigned.
        /// </summary>
        public int Number { get; set; }

        public string ClientName { get; set; }

        public string CourierName { get; set; }

        #endregion Public properties
        
    }
}
