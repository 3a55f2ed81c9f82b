/*
 * Shows a localized string chosen by key: setting LocalizedText replaces the Text binding with one
 * to a matching property on LocalizationHelper.Instance, so Text follows that object's changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DeliveryMaster.Controls
{
    public class LocalizableTextBlock : TextBlock
    {
        public string LocalizedText
        {
            get { return GetValue(LocalizedTextProperty).ToString(); }
            set { SetValue(LocalizedTextProperty, value); }
        }

        public static readonly DependencyProperty LocalizedTextProperty = DependencyProperty.Register("LocalizedText", typeof(string), typeof(LocalizableTextBlock), new PropertyMetadata("",
                (o, dp) =>
                {
                    // A null key leaves the previous Text binding in place.
                    if (dp.NewValue != null)
                    {
                        LocalizableTextBlock ltb = o as LocalizableTextBlock;
                        // Spaces are stripped from the key, so "Order Date" binds to
                        // DataNotifyable.OrderDate.
                        Binding binding = new Binding()
                        {
                            Path = new PropertyPath("DataNotifyable." + dp.NewValue.ToString().Replace(" ", "")),
                            Source = LocalizationHelper.Instance
                        };
                        BindingOperations.SetBinding(ltb, TextBlock.TextProperty, binding);
                    }
                }));
    }
}
