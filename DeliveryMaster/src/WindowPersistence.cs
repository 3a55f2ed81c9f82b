using System;
using System.ComponentModel;

namespace DeliveryMaster
{
    /// <summary>
    /// Window layout kept in the settings. The settings provider stores a data-only copy, so that
    /// the subscribers of PropertyChanged are not serialised.
    /// </summary>
    [Serializable]
    public class WindowPersistence : INotifyPropertyChanged
    {
        public WindowPersistence()
        {
        }

        public WindowPersistence(WindowPersistence source)
        {
            CopyOrTrigger(source);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Takes the values of source; given itself, tells the bound layout to read every value again.</summary>
        public void CopyOrTrigger(WindowPersistence source)
        {
            if (source == this && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }
}
