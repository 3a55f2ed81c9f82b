/*
 * Adds computed status flags to the delivery call entity on top of its stored fields: expiry, a
 * near-expiry warning, whether it may be deleted, and whether a call from another branch is
 * collapsed. The flags read State, ValidTill, OrderID, UniqueID and the related Order, plus static
 * settings shared by every instance that should be set before the flags are read.
 */
using System;

namespace DeliveryMaster.DataModel
{
    public partial class CallDelivery
    {
        private bool print = true;

        /// <summary>
        /// Static, so one value applies to all instances; when true, IsCollapsed returns false for
        /// every call with an order.
        /// </summary>
        public static bool IsCentralBranch { get; set; }
        public static TimeSpan WarningCallTime { get; set; }
        public static TimeSpan WarningDeliveryTime { get; set; }

        public bool IsExpired
        {
            get
            {
                // A null State counts as not done, and a null ValidTill makes the comparison
                // false, so such a call never expires.
                if (!(State ?? false) && DateTime.Now > ValidTill)
                {
                    return true;
                }
                return false;
            }
        }
        public bool IsWarning
        {
            get
            {
                // Calls without an order use WarningCallTime, and calls with one use
                // WarningDeliveryTime. With ValidTill 12:00, a 30-minute window and the time
                // 11:40, 12:10 is past ValidTill, so it warns.
                if (OrderID == null)
                {
                    if (!IsExpired && !(State ?? false) &&
                        DateTime.Now.Add(WarningCallTime) > ValidTill)
                    {
                        return true;
                    }
                }
                else
                {
                    if (!IsExpired && !(State ?? false) && DateTime.Now.Add(WarningDeliveryTime) > ValidTill)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool CanDelete
        {
            // Only an explicit false State passes, so a null State also blocks deletion.
            get { return (State == false && WayBillID == null); }
        }

        public bool IsCollapsed
        {
            get
            {
                if (UniqueID != null && UniqueID != 0)
                {
                    if (OrderID != null)
                    {
                        // Заявка видна всегда или в головном отделении
                        if (Order.ShowAlways || IsCentralBranch)
                            return false;

                        // Пытаемся узнать из отделения какого филиала пришла заявка
                        string uniqueIdText = UniqueID.Value.ToString();
                        int srcBranchId;
                        // The branch number is every digit before the last six: 12345678 gives 12,
                        // and six digits or fewer give 0.
                        if (uniqueIdText.Length <= 6 ||
                            !int.TryParse(uniqueIdText.Substring(0, uniqueIdText.Length - 6),
                                          out srcBranchId))
                            srcBranchId = 0;

                        if (srcBranchId == 98)
                            return false;

                        if (ToBranch == 0 && SrcUniqueID != UniqueID)
                            return false;

                        if (srcBranchId != Order.BranchID &&
                            Order.BranchID != 0 && srcBranchId != 0
                            )
                            return true;

                        // Collapsed only when SrcUniqueID is set, nonzero and differs from
                        // UniqueID.
                        return !(SrcUniqueID == null || SrcUniqueID == UniqueID || SrcUniqueID == 0);
                    }
                }

                return false;
            }
        }

        public bool Print
        {
            get{return print;}
            set{print = value;}
        }
    }
}
