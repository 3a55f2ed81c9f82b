using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DeliveryMaster.Controls;
using MySql.Data.MySqlClient;

namespace DeliveryMaster.Properties
{
    public sealed partial class Settings
    {
        // Held as object: a field of a WPF type would make the settings class need WPF to load.
        private object customLogVisibility;

        /// <summary>Whether the log is shown; not kept between runs.</summary>
        public System.Windows.Visibility CustomLogVisibility
        {
            get { return customLogVisibility is System.Windows.Visibility ? (System.Windows.Visibility)customLogVisibility : System.Windows.Visibility.Collapsed; }
            set { customLogVisibility = value; }
        }

        /// <summary>
        /// The OM (order site) MySQL connection string made from the stored one; the site's tables
        /// hold zero dates, which are read as DateTime.MinValue.
        /// </summary>
        public string OMConnectionStringProper
        {
            get
            {
                return new MySqlConnectionStringBuilder(OMConnectionString) { ConvertZeroDateTime = true }.ConnectionString;
            }
        }

        /// <summary>Makes the loaded values usable before anything reads them.</summary>
        public void CheckPersistentParameters()
        {
            if (Persistence == null)
            {
                Persistence = new WindowPersistence();
            }
            if (BranchList == null)
            {
                BranchList = new List<Branch>();
            }
            if (DisplayClientCount <= 0)
            {
                DisplayClientCount = 20;
            }
            if (SynchronizeInterval <= 0)
            {
                SynchronizeInterval = 300;
            }
            if (!String.IsNullOrEmpty(Range) && !Regex.IsMatch(Range, @"^\s*\d+\s*-\s*\d+\s*$"))
            {
                Range = "";
            }
        }
    }
}
