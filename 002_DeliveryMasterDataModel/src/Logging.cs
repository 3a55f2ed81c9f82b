namespace DeliveryMaster.DataModel
{
    /// <summary>
    /// LogEntryType.
    /// </summary>
    [System.Serializable]
    public enum LogEntryType
    {
        /// <summary>Error.</summary>
        Error = 0,

        /// <summary>Warning.</summary>
        Warning = 1,

        /// <summary>Information.</summary>
        Information = 2
    }

    /// <summary>
    /// ILogentryListener.
    /// </summary>
    public interface ILogentryListener
    {
        /// <summary>AddCustomLogEntry.</summary>
        /// <param name="entry">Entry.</param>
        void Add(CustomLogEntry entry);
    }
}
