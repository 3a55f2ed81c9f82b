/*
 * Picks a background brush for a courier from the insurance and test expiry dates of its last car.
 * Each date counts as near expiry (within the next 30 days), expired, or far off. Any expired date
 * gives the error brush. Dates that are only near expiry give the warning brush. Nothing is
 * returned when both dates are far off, or when there is no courier or no car. The brushes are
 * looked up by key in the common resource dictionary.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    class CourierToBackgroundValueConverter : IValueConverter
    {
        /// <summary>
        /// Returns true when the date lies strictly between now and 30 days ahead, and false when
        /// it is now or already past. It returns null when the date is 30 or more days away, which
        /// leaves that date out of the colour choice.
        /// </summary>
        private bool? NeedHighligt(DateTime val)
        {
            if (val < DateTime.Now.AddDays(30) && val > DateTime.Now)
            {
                return true;
            }
            else if (val <= DateTime.Now)
            { return false; }

            return null;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The dictionary is built and loaded again from the pack URI on every conversion, so
            // each call reads the resource file.
            ResourceDictionary rd = new ResourceDictionary();
            rd.Source = new Uri("pack://application:,,,/DeliveryMaster.Controls;component/CommonResources.xaml", UriKind.RelativeOrAbsolute);

            object returnVal = null;
            Courier c = value as Courier;

            if (c != null && c.Cars.Count != 0)
            {
                // Only the last car in Cars is checked, and the order of that collection decides
                // which car that is.
                bool? insurance = NeedHighligt(c.Cars.Last().ValidInsurance);
                bool? test = NeedHighligt(c.Cars.Last().ValidTest);

                // When both dates count, warning needs both to be near expiry. For example,
                // insurance due in 10 days (true) and a test that ran out yesterday (false) give
                // the error brush.
                if (insurance.HasValue && test.HasValue)
                {
                    if (insurance.Value && test.Value)
                    {
                        returnVal = rd["SolidWarningBackground"]; 
                    }
                    else
                    {
                        returnVal = rd["SolidErrorBackground"];
                    }
                }
                else if (insurance.HasValue)
                {
                    if (insurance.Value)
                    {
                        returnVal = rd["SolidWarningBackground"]; 
                    }
                    else
                    {
                        returnVal = rd["SolidErrorBackground"];
                    }
                }
                else if (test.HasValue)
                {
                    if (test.Value)
                    {
                        returnVal = rd["SolidWarningBackground"];
                    }
                    else
                    {
                        returnVal = rd["SolidErrorBackground"];  
                    }
                }
            }

            // Stays null when there is no courier, it has no cars, or both dates are more than 30
            // days away.
            return returnVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter only works one way; binding back throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
