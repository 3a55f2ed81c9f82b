/*
 * Search event whose arguments carry untyped Data; handlers return a bool result.
 */
using System;

namespace DeliveryMaster.Controls
{
    public class PerformSearchEventArgs:EventArgs
    {
        public object Data { get; set; }
    }
    public delegate bool PerformSearchDelegate(object o, PerformSearchEventArgs e);
}
