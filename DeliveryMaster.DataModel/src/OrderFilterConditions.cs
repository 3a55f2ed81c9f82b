namespace DeliveryMaster.DataModel
{
    #region UI filters

    /// <summary>
    /// OrderFilterConditions.
    /// </summary>
    public class OrderFilterConditions : CommonFilterConditionsBase
    {
        /// <summary>Gets or sets SearchText.</summary>
        public string SearchText { get; set; }

        /// <summary>Gets or sets a value indicating whether InnerSearch.</summary>
        public bool InnerSearch { get; set; }
    }
    #endregion
}
