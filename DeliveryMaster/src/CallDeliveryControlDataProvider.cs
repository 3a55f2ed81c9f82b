using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Objects;
using System.Linq;
using DeliveryMaster.Controls;
using DeliveryMaster.DataModel;
using DeliveryMaster.Properties;

namespace DeliveryMaster
{
    /// <summary>
    /// Data of the Calls / Deliveries tab: the journal of calls and deliveries of the chosen dates
    /// and branches, calls added and deleted by hand.
    /// </summary>
    class CallDeliveryControlDataProvider : ControlDataProviderBase
    {
        private List<CallDelivery> filteredCallsDeliveries;

        public CallDeliveryControlDataProvider()
        {
            filteredCallsDeliveries = new List<CallDelivery>();
        }

        public List<CallDelivery> FilteredCallsDeliveries
        {
            get { return filteredCallsDeliveries; }
            set
            {
                filteredCallsDeliveries = value;
                RaisePropertyChanged("FilteredCallsDeliveries");
            }
        }

        public override void Add<T>()
        {
            if (CompareTypes<T, CallDelivery>())
            {
                DateTime now = DateTime.Now;
                CallDelivery cd = new CallDelivery()
                {
                    CallTime = now,
                    ValidTill = now.Add(Settings.Default.DeliveryTime),
                    State = false,
                    Quantity = "0",
                    UniqueID = 0,
                    Receiver = "",
                    Address = "",
                    Comments = ""
                };
                ModelContainer.CallDeliveries.AddObject(cd);
                Save();
                // The store numbers the call.
                ModelContainer.Refresh(RefreshMode.StoreWins, cd);
                filteredCallsDeliveries.Add(cd);
                ObservableCollection<CallDelivery> shown = GetObservableCollection<CallDelivery>(filteredCallsDeliveries);
                if (shown != null)
                {
                    shown.Add(cd);
                }
            }
        }

        public override void AddTo<T, G>(T dstEntry, G srcEntry)
        {
        }

        /// <summary>Deletes a call (a row without an order) that is not done and not in a waybill.</summary>
        public override void Delete<T>(T entry)
        {
            CallDelivery cd = entry as CallDelivery;
            if (cd != null && cd.OrderID == null && cd.CanDelete)
            {
                ModelContainer.CallDeliveries.DeleteObject(cd);
                filteredCallsDeliveries.Remove(cd);
                ObservableCollection<CallDelivery> shown = GetObservableCollection<CallDelivery>(filteredCallsDeliveries);
                if (shown != null)
                {
                    shown.Remove(cd);
                }
                Save();
            }
        }

        public override void DeleteFrom<T, G>(T srcEntry, G dstEntry)
        {
        }

        public override IEnumerable<T> GetList<T>()
        {
            return null;
        }

        /// <summary>
        /// With CallDeliveryFilterConditions: the rows called in the dates, of the branch (as the
        /// Orders tab shows orders), by order number and not done when asked. With a text: the rows
        /// of that order number, of any date.
        /// </summary>
        public override IEnumerable<T> GetRange<T>(object lowerBound, object upperBound)
        {
            IEnumerable<T> ret = base.GetRange<T>(lowerBound, upperBound);
            if (ret != null || !CompareTypes<T, CallDelivery>())
            {
                return ret;
            }
            IQueryable<CallDelivery> query;
            if (lowerBound is CallDeliveryFilterConditions)
            {
                CallDeliveryFilterConditions cond = (CallDeliveryFilterConditions)lowerBound;
                DateTime lowerDate = cond.StartDate;
                DateTime upperDate = cond.EndDate;
                bool allBranches = cond.AllBranches;
                int branchID = cond.CurrentBranchID;
                int number = cond.Number;
                bool openOnly = cond.ShowBeingExecutedOnly;
                query = ModelContainer.CallDeliveries.Where(cd => cd.CallTime >= lowerDate && cd.CallTime <= upperDate
                    && (allBranches || cd.OrderID == null || cd.Order.BranchID == 0 || cd.Order.BranchID == branchID || cd.Order.ShowAlways
                        || (cd.Order.IsResent && cd.Order.CallDeliveries.Where(d => d.ToBranch == 0).Count() > 0))
                    && (number == 0 || cd.OrderID == number)
                    && (!openOnly || cd.State != true));
            }
            else
            {
                int orderID;
                if (!Int32.TryParse(lowerBound.ToString().Trim(), out orderID))
                {
                    orderID = -1;
                }
                query = ModelContainer.CallDeliveries.Where(cd => cd.OrderID == orderID);
            }
            List<CallDelivery> result = query.OrderBy(cd => cd.CallTime).ToList();
            ModelContainer.Refresh(RefreshMode.StoreWins, result);
            // The control's grid shows this list through the collection converter.
            FilteredCallsDeliveries = result;
            return result as IEnumerable<T>;
        }
    }
}
