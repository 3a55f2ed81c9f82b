/*
 * Supplies a waybill editing view. GetRange loads waybills that match date and branch filters into
 * filteredWayBills, mirrors them into the observable collection from the base class, and attaches
 * each waybill's call deliveries. GetList returns recent unassigned deliveries and available
 * couriers. AddTo and DeleteFrom change a waybill's CallDeliveries, and DeleteFrom also clears
 * matching rows in the MySQL tracking database when tracking is enabled. The generic methods
 * branch on their type arguments and return null or do nothing for other types. All work goes
 * through the shared ModelContainer, and no method here calls SaveChanges, so changes stay
 * pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using DeliveryMaster.DataModel;
using System.Windows;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using MySql.Data.MySqlClient;
using System.Data.EntityClient;
using DeliveryMaster.Properties;

namespace DeliveryMaster
{
    class WayBillControlDataProvider : ControlDataProviderBase
    {
        /// <summary>
        /// GetRange clears and refills this same list in place, so code already holding it sees the
        /// new contents.
        /// </summary>
        private List<WayBill> filteredWayBills;
        public List<WayBill> FilteredWayBills
        {
            get
            {
                return filteredWayBills;
            }

            set
            {
                filteredWayBills = value;
                // GetRange assigns the same instance back to itself so that this notification
                // fires.
                RaisePropertyChanged("FilteredWayBills");
            }
        }

        public WayBillControlDataProvider()
        {
            filteredWayBills = new List<WayBill>();
        }

        public override void Add<T>()
        {
            if (CompareTypes<T, WayBill>())
            {
                ObservableCollection<WayBill> collection = GetObservableCollection<WayBill>(filteredWayBills);
                // UniqueID 0 means DeleteFrom skips the tracking database for this waybill,
                // because it requires UniqueID > 0. The item goes only into the view collection,
                // because nothing here adds it to ModelContainer.
                WayBill newItem = new WayBill() { 
                                Complete = false, 
                                CreateDate = DateTime.Now,
                                UniqueID = 0,
                                BranchID = Settings.Default.SelectedBranch
                            };
                // If the base class returns no collection, the new waybill is dropped.
                if (collection != null)
                    collection.Add(newItem);
            }
        }

        public override  void AddTo<T, G>(T dstEntry, G srcEntry) 
        {
            // Does nothing unless T is WayBill, G is CallDelivery and both entries are non-null.
            if (CompareTypes<T, WayBill>()  && srcEntry != null && dstEntry != null && CompareTypes<G, CallDelivery>())
            {
                (dstEntry as WayBill).CallDeliveries.Add(srcEntry as CallDelivery);
            }
        }

        public override void Delete<T>(T entry)
        {
            if (CompareTypes<T, WayBill>())
            {
                ObservableCollection<WayBill> collection = GetObservableCollection<WayBill>(filteredWayBills);
                // Any exception from DeleteObject, such as one for an entity the context does not
                // track, is ignored so the item still leaves the view collection.
                try
                {
                    ModelContainer.WayBills.DeleteObject(entry as WayBill);
                }
                catch
                {
                }
                collection.Remove(entry as WayBill);
            }
        }

        public override IEnumerable<T> GetList<T>()
        {
            if (CompareTypes<T, CallDelivery>())
            {
                // Takes deliveries called within the last 32 days, counted to the current time of
                // day, that have no waybill yet, newest OrderID first.
                DateTime checkDate = DateTime.Now.AddDays(-32);
                List<CallDelivery> deliveries = ModelContainer.CallDeliveries
                    .Where(cd => cd.WayBillID == null && cd.CallTime >= checkDate)
                    .OrderByDescending(cd => cd.OrderID)
                    .ToList<CallDelivery>();
                deliveries.ForEach(
                    cd =>
                    {
                        // Deliveries whose SrcUniqueID and UniqueID are both set and non-zero are
                        // kept as loaded.
                        if (cd.SrcUniqueID != null &&
                            cd.SrcUniqueID != 0 &&
                            cd.UniqueID != null &&
                            cd.UniqueID != 0)
                            return;
                        // Any other delivery, for example one with SrcUniqueID 15 and UniqueID 0,
                        // is reloaded from the database, and StoreWins overwrites its local
                        // values.
                        ModelContainer.Refresh(RefreshMode.StoreWins, cd);
                    }
                    );
                return deliveries as IEnumerable<T>;
            }
            if (CompareTypes<T, Courier>())
            {
                // Only couriers marked available are returned, sorted by name.
                var couriers = ModelContainer.Couriers
                    .Where(c => c.Availability == true)
                    .OrderBy(c => c.CourierName)
                    .ToList<Courier>();
                return couriers as IEnumerable<T>;
            }
            // T is neither CallDelivery nor Courier.
            return null;
        }

        public override void DeleteFrom<T, G>(T srcEntry, G dstEntry)
        {
            if (CompareTypes<T, WayBill>() &&  CompareTypes<G, CallDelivery>())
            {
                // With tracking off, only the local removal at the end happens.
                if (Settings.Default.EnableTracking)
                {
                    // The tracking database is used only after a successful connection test and
                    // only for a waybill whose UniqueID is above 0. Otherwise a warning is logged
                    // and the local removal still proceeds.
                    if (Settings.Default.IsOMConnectionTestSucceed &&
                        (srcEntry as WayBill).UniqueID != null && (srcEntry as WayBill).UniqueID > 0)
                    {
                        try
                        {
                            using (MySqlConnection con = new MySqlConnection(Settings.Default.OMConnectionStringProper))
                            {
                                con.Open();
                                MySqlCommand cmUpdate = new
                                    MySqlCommand("UPDATE TblTracking SET WayBillID = NULL, Included=NULL, Delivered=NULL WHERE WayBillID=@wbid AND DeliveryID=@did",
                                    con);
                                cmUpdate.Parameters.AddWithValue("@wbid", (srcEntry as WayBill).UniqueID);
                                cmUpdate.Parameters.AddWithValue("@did", (dstEntry as CallDelivery).UniqueID);
                                cmUpdate.ExecuteNonQuery();
                                // This runs before the delivery is removed locally, so a count of
                                // 1 means the delivery being removed is the waybill's last one,
                                // and the waybill row is deleted as well.
                                if ((srcEntry as WayBill).CallDeliveries.Count <= 1)
                                {
                                    MySqlCommand cmDelete =
                                        new MySqlCommand("DELETE FROM TblWayBills WHERE WayBillID=@wbid", con);
                                    cmDelete.Parameters.AddWithValue("@wbid", (srcEntry as WayBill).UniqueID);
                                    cmDelete.ExecuteNonQuery();
                                }
                            }
                        }
                        catch (Exception tex)
                        {
                            (App.Current as App).LogEntries.Add(new CustomLogEntry() { Exception = tex });
                        }
                    }
                    else
                        (App.Current as App).LogEntries.Add(new CustomLogEntry()
                        {
                            EntryType = LogEntryType.Warning,
                            MessageBrief = "Tracking system is disconnected. You should setup and test OM Connection"
                        });
                }
                (srcEntry as WayBill).CallDeliveries.Remove(dstEntry as CallDelivery);
            }
        }

        /// <summary>
        /// A non-null result from the base class takes precedence over the handling below.
        /// </summary>
        public override IEnumerable<T> GetRange<T>(object lowerBound, object upperBound)
        {
            IEnumerable<T> e = base.GetRange<T>(lowerBound, upperBound);
            if (e != null)
            {
                return e;
            }
            if (CompareTypes<T, WayBill>())
            {
                // The list is emptied even when the filter below does not match, in which case the
                // method ends with null.
                filteredWayBills.Clear();
                // GetType equality means a subclass of CommonFilterConditions does not match, and
                // lowerBound must be non-null.
                if (lowerBound.GetType() == typeof(CommonFilterConditions))
                {
                    CommonFilterConditions cfc = lowerBound as CommonFilterConditions;
                    DateTime lowerDate = cfc.StartDate;
                    DateTime upperDate = cfc.EndDate;
                    // Both date bounds are inclusive. With AllBranches false and CurrentBranchID
                    // 3, waybills with BranchID 0 or 3 pass.
                    ModelContainer.WayBills.Where(
                        w => w.CreateDate >= lowerDate && w.CreateDate <= upperDate && (cfc.AllBranches == true || (cfc.AllBranches == false && (w.BranchID == 0 || w.BranchID == cfc.CurrentBranchID)))
                        ).OrderBy(w=>w.CreateDate).ToList().ForEach(
                        (WayBill ww) =>
                        {
                            filteredWayBills.Add(ww);
                        }
                        );
                    FilteredWayBills = filteredWayBills;
                    ObservableCollection<WayBill> wayBills = GetObservableCollection<WayBill>(filteredWayBills);
                    if (wayBills != null)
                    {
                        wayBills.Clear();
                        filteredWayBills.ForEach(
                            (o) =>
                            {
                                wayBills.Add(o);
                                // For each waybill, its deliveries are attached, and any attach
                                // failure is ignored. The Contains check stops the same delivery
                                // from being added twice.
                                foreach (CallDelivery c in ModelContainer.CallDeliveries.Where(cd => cd.WayBillID == o.ID))
                                {
                                    try
                                    {
                                        ModelContainer.Attach(c);
                                        if (!o.CallDeliveries.Contains(c))
                                            o.CallDeliveries.Add(c);
                                    }
                                    catch { ; }
                                }
                                // Reloads the waybill and its deliveries from the store, which
                                // discards unsaved local edits to them.
                                ModelContainer.Refresh(RefreshMode.StoreWins, o);
                                ModelContainer.Refresh(RefreshMode.StoreWins, o.CallDeliveries);
                            });
                        
                    }
                    // The list is returned whether or not a view collection exists.
                    return filteredWayBills as IEnumerable<T>;
                    
                }
            }
            else if (CompareTypes<T, CallDelivery>())
            {
                // lowerBound must be a boxed int, and upperBound is not used. The results are the
                // deliveries with that SrcUniqueID, ordered by their waybill's creation date.
                int srcUniqueID = (int)lowerBound;
                return ModelContainer.CallDeliveries.Where(cd => cd.SrcUniqueID == srcUniqueID)
                    .OrderBy(cd => cd.WayBill.CreateDate)
                    .ToList<CallDelivery>() as IEnumerable<T>;
            }
            return null;
        }
    }
}
