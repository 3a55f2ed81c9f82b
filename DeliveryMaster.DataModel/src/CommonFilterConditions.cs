/*
 * Plain filter settings: a date range, all branches or one branch ID, and comment filter text,
 * plus the inherited OnScroll flag.
 */
using System;
using System.Data.Objects.DataClasses;

namespace DeliveryMaster.DataModel
{
    public class CommonFilterConditions:CommonFilterConditionsBase
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool AllBranches { get; set; }
        public int CurrentBranchID { get; set; }
        public string UserCommentsFilter { get; set; }
    }
}
