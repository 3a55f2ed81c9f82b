/*
 * Event data holding a password to check and whether the secured action passed.
 */
using System;

namespace DeliveryMaster.Controls
{
    public class SecuredActionEventArgs : EventArgs
    {
        public bool ActionPassed { get; set; }
        public string CheckPassword { get; set; }
    }
}
