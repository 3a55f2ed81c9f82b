/*
 * Event data carrying a scroll position and a count of items to take.
 */
using System;

namespace DeliveryMaster.Controls
{
    public class ScrollPositionChangedEventArgs : EventArgs
    {
        public double CurrentPosition { get; set; }

        public int TakeItems { get; set; }
    }
}
