/*
 * Declares a handler type taking a sender and plain EventArgs.
 */
using System;

namespace DeliveryMaster
{
    public delegate void NewOrdersReceivedEventHandler(object sender, EventArgs e);
}
