using System.Collections.Generic;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// Remembers, for each source collection bound through ObjectSetToObservableCollectionConverter,
    /// the observable collection shown on screen, so the data providers can update it.
    /// </summary>
    public class BindedCollectionStateManager
    {
        private static readonly BindedCollectionStateManager instance = new BindedCollectionStateManager();

        private BindedCollectionStateManager()
        {
            CollectionDictionary = new Dictionary<object, object>();
        }

        public static BindedCollectionStateManager Instance
        {
            get { return instance; }
        }

        public Dictionary<object, object> CollectionDictionary { get; private set; }
    }
}
