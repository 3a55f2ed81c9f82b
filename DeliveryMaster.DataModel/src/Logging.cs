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
        Information = 2,

        /// <summary>Report.</summary>
        Report = 3
    }
}
