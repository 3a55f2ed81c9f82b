/*
 * A one-way converter that turns the entity sets and lists that views bind to into
 * ObservableCollection copies for display. Convert picks the element type from the value's exact
 * runtime type and copies the items. It records the copy in BindedCollectionStateManager under the
 * source object, so code holding the source can find and update the shown collection. A null value
 * or any other type gives null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Windows.Data;
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    class ObjectSetToObservableCollectionConverter : IValueConverter
    {
        private ObservableCollection<T> ConvertToCollection<T>(Object value) where T : class
        {
            // The source is enumerated once, when the binding converts. The copy is a snapshot,
            // and later changes to the source do not reach it.
            IEnumerable<T> objSet = (IEnumerable<T>)value;
            ObservableCollection<T> oc = new ObservableCollection<T>();
            objSet.ToList().ForEach(o =>
                {
                    // Deliveries whose IsCollapsed is true are left out of the copy. Every other
                    // element type is copied whole.
                    if (typeof(T) == typeof(CallDelivery))
                    {
                        if (!(o as CallDelivery).IsCollapsed)
                        {
                            oc.Add(o);
                        }
                    }
                    else
                    {
                        oc.Add(o);
                    }
                });
            // The indexer overwrites any earlier entry, so each source object maps to its latest
            // copy only. Keys are matched by the source's Equals and GetHashCode.
            BindedCollectionStateManager.Instance.CollectionDictionary[value] = oc;
            return oc;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // These are exact type comparisons. A subclass, or another collection type holding
                // the same entities, matches no branch and gives null.
                if (value.GetType() == typeof(ObjectSet<Client>))
                {
                    return ConvertToCollection<Client>(value);
                }
                else if (value.GetType() == typeof(EntityCollection<Recipient>))
                {
                    return ConvertToCollection<Recipient>(value);
                }
                else if (value.GetType() == typeof(EntityCollection<Project>))
                {
                    return ConvertToCollection<Project>(value);
                }
                else if (value.GetType() == typeof(ObjectSet<Courier>))
                {
                    return ConvertToCollection<Courier>(value);
                }
                else if (value.GetType() == typeof(ObjectSet<Order>) ||
                         value.GetType() == typeof(List<Order>))
                {
                    return ConvertToCollection<Order>(value);
                }
                else if (value.GetType() == typeof(EntityCollection<CallDelivery>) ||
                    value.GetType() == typeof(List<CallDelivery>))
                {
                    return ConvertToCollection<CallDelivery>(value);
                }
                else if (value.GetType() == typeof(ObjectSet<WayBill>) || value.GetType() == typeof(List<WayBill>))
                {
                    return ConvertToCollection<WayBill>(value);
                }
                else if (value.GetType() == typeof(ObservableCollection<EntityObject>))
                {
                    // A collection that is already observable is shown as it is and registered as
                    // its own displayed collection.
                    BindedCollectionStateManager.Instance.CollectionDictionary[value] = value;
                    return value;
                }
            }

            // Null unbinds the target, and an unsupported type lists nothing.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way only, so a TwoWay binding that writes back through it
            // throws.
            throw new NotImplementedException();
        }

        #endregion IValueConverter Members
    }
}
