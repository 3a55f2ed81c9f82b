/*
 * Event signature whose arguments carry a single Order in SrcOrder.
 */
using System;
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    public class BreakBindingEventArgs:EventArgs
    {
        public Order SrcOrder{get;set;}
    }
    public delegate void BreakBindingDelegate(object sender, BreakBindingEventArgs e);
}
