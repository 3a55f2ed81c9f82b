/*
 * Event arguments for SpecialOrderLoaded, carrying only an integer SpecialOrderID.
 */
using System;

namespace DeliveryMaster.Controls
{
    public class SpecialOrderLoadEventArgs:EventArgs
    {
        public int SpecialOrderID { get; set; }
    }
}
