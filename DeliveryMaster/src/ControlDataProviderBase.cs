using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using DeliveryMaster.Controls;
using DeliveryMaster.DataModel;

namespace DeliveryMaster
{
    /// <summary>
    /// Base of the tabs' data providers: finds the collection a control shows for a bound source,
    /// and reads entities by ID and counts them.
    /// </summary>
    abstract class ControlDataProviderBase : DataProviderBase
    {
        /// <summary>
        /// The observable collection that ObjectSetToObservableCollectionConverter made on screen for
        /// the source (an object set, entity collection, list or observable collection), or null.
        /// </summary>
        protected ObservableCollection<T> GetObservableCollection<T>(object source) where T : class
        {
            object collection;
            if (source != null && BindedCollectionStateManager.Instance.CollectionDictionary.TryGetValue(source, out collection))
            {
                return collection as ObservableCollection<T>;
            }
            return null;
        }

        public override T Get<T>(int itemID)
        {
            string entitySet = ModelContainer.DefaultContainerName + "." + ModelContainer.CreateObjectSet<T>().EntitySet.Name;
            object entity;
            return ModelContainer.TryGetObjectByKey(new EntityKey(entitySet, "ID", itemID), out entity) ? entity as T : null;
        }

        public override long GetCount<T>()
        {
            return ModelContainer.CreateObjectSet<T>().LongCount();
        }
    }
}
