using System;

namespace DeliveryMaster.Controls
{
    /// <summary>A branch of the company, as stored in the settings.</summary>
    [Serializable]
    public class Branch
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
