/*
 * Shows a DateTime as "HH:mm", or "-" when there is none, and parses typed "hours:minutes" text
 * back. The parsed time is put on the date taken from the ValidTill of the CallDelivery that is
 * the DataContext of the element passed as the converter parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    class DateToTimeStringValueConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                return ((DateTime)value).ToString("HH:mm");
            }
            return "-";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    string val = value.ToString().Trim();

                    string[] parts = val.Split(':');

                    // Exactly one colon is required, so "7:5" is accepted as 07:05, but "12" and
                    // "1:2:3" are rejected with an exception.
                    if (parts.Length != 2)
                    {
                        throw new Exception("Wrong time format!");
                    }

                    int hours = 0;
                    int minutes = 0;

                    if (!Int32.TryParse(parts[0], out hours) || !Int32.TryParse(parts[1], out minutes)
                        || hours < 0 || hours > 23 || minutes < 0 || minutes > 59)
                    {
                        throw new Exception("Wrong time format!");
                    }

                    // The parameter must be a FrameworkElement whose DataContext is a CallDelivery
                    // with ValidTill set. The time part of ValidTill is dropped, so typing 14:30
                    // gives that same day at 14:30.
                    DateTime validTill = ((parameter as FrameworkElement).DataContext as CallDelivery).ValidTill.Value.Date;

                    return validTill.AddHours(hours).AddMinutes(minutes);
                }
            }
            catch
            {
                throw;
            }

            // Reached only for null input.
            return DateTime.MinValue;
        }

        #endregion
    }
}
