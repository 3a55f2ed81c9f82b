/*
 * Maps an integer client-type ID to the matching ClientType in the static AvailableClientTypes
 * list, and back again; the list must be set before any conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    public class IntToClientTypeValueConverter : IValueConverter
    {
        public static IEnumerable<ClientType> AvailableClientTypes { get; set; }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int intValue = 0;
            // Null or 0 falls back to ID 1.
            if (value == null || System.Convert.ToInt32(value) == 0)
            {
                intValue = 1;
            }
            else
                intValue = (int)value;
            // First throws if no type has that ID.
            return AvailableClientTypes.Where(t => t.ID == intValue).First();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((ClientType)value).ID;
        }

        #endregion
    }
}
