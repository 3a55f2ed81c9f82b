/*
 * Turns a car type ID into the matching CarType from a static list, and turns a CarType back into
 * its ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    public class IntToCarTypeValueConverter : IValueConverter
    {
        /// <summary>
        /// Has to be set before the first conversion, since Convert queries it directly.
        /// </summary>
        public static IEnumerable<CarType> AvailableCarTypes { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int val = 0;

            // A null or 0 ID falls back to ID 1. First throws when no CarType has the chosen ID.
            if (value == null || System.Convert.ToInt32(value) == 0)
            {
                val = 1;
            }
            else
            {
                val = (int)value;
            }

            return 
                AvailableCarTypes
                    .Where(t => t.ID == val).First();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((CarType)value).ID;
        }
    }
}
