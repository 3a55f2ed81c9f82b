/*
 * Manages orders and their call deliveries in the data store and keeps a filtered order list in
 * step with it. Add writes a new order row with an explicit ID in raw SQL, then reads it back
 * through the model context and calls AddTo to attach a first call delivery. GetRange clears and
 * refills filteredOrders by date and branch conditions or by an ID or name search, raises the
 * FilteredOrders notification, and reloads each listed order's deliveries into whatever observable
 * collection is obtained for them. GetRange sets the shared ModelContainerHelper.Locked flag while
 * it runs, and Get uses recursiveCall to share state with its own nested call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Data.Objects;
using System.Data.Objects.SqlClient;
using System.Linq;
using DeliveryMaster.DataModel;


namespace DeliveryMaster
{
    /// <summary>
    /// Most overrides branch on their type arguments and do nothing, or return null, for types they
    /// do not handle; Get and GetCount query orders whatever T is.
    /// </summary>
    class OrderControlDataProvider: ControlDataProviderBase
    {
        /// <summary>
        /// GetRange clears and refills this same instance rather than replacing it, so views built
        /// over it stay attached to one list.
        /// </summary>
        private List<Order> filteredOrders;
        /// <summary>
        /// Set just before Get recurses from a call delivery to its order, so the nested call skips
        /// the reset of isExtra to false; the nested call then clears it.
        /// </summary>
        private bool recursiveCall;

        public List<Order> FilteredOrders
        {
            get
            {
                return filteredOrders;
            }
            set
            {
                filteredOrders = value;
                // Raises the notification even when the same reference is assigned, which GetRange
                // relies on after refilling the list in place.
                RaisePropertyChanged("FilteredOrders");
            }
        }

        public OrderControlDataProvider()
        {
            filteredOrders = new List<Order>();
        }

        public override void Add<T>()
        {
            if (typeof(T) == typeof(Order))
            {
                // The cast to int? makes Max return null on an empty table instead of throwing,
                // and ?? turns that into 0.
                int maxID = ModelContainer.Orders.Select(o => (int?)o.ID).Max() ?? 0;
                // IDs start at 10000001: a highest ID of 500 gives 10000001, and a highest ID of
                // 10000001 gives 10000002.
                if (maxID < 10000001) 
                {
                    maxID = 10000001;
                } 
                else 
                {
                    maxID += 1;
                }
                // Obtained before the insert so the new entry can be appended to the displayed
                // list once it is read back.
                ObservableCollection<Order> orders = GetObservableCollection<Order>(filteredOrders);
                using (SqlConnection conn = new SqlConnection(ModelContainerManager.GetConnectionString()))
                {
                    conn.Open();
                    // IDENTITY_INSERT applies only to the current session, so it runs on the same
                    // open connection as the INSERT that supplies the explicit ID; the command
                    // object is then reused with new text and parameters.
                    SqlCommand cmdSetIdentityInsert = new SqlCommand("SET IDENTITY_INSERT Orders ON", conn);
                    cmdSetIdentityInsert.ExecuteNonQuery();
                    cmdSetIdentityInsert.CommandText = "INSERT INTO Orders (ID, Sent, ProjectID, AlternateID, BranchID, IsBindedToCustomer, IsPrinted, IsResent, ShowAlways) " + 
                                         "VALUES(@ID, @Sent,  @ProjectID, @AlternateID, @BranchID, @IsBindedToCustomer, @IsPrinted, @IsResent, @ShowAlways)";
                    cmdSetIdentityInsert.Parameters.AddWithValue("@ID", maxID);
                    cmdSetIdentityInsert.Parameters.AddWithValue("@Sent", DateTime.Now);
                    // New orders get project 0, an empty AlternateID, the branch from settings,
                    // cleared flags and ShowAlways true, which lets them pass the branch rule in
                    // GetRange.
                    cmdSetIdentityInsert.Parameters.AddWithValue("@ProjectID", 0);
                    cmdSetIdentityInsert.Parameters.AddWithValue("@AlternateID", "");
                    cmdSetIdentityInsert.Parameters.AddWithValue("@BranchID", Properties.Settings.Default.SelectedBranch);
                    cmdSetIdentityInsert.Parameters.AddWithValue("@IsBindedToCustomer", false);
                    cmdSetIdentityInsert.Parameters.AddWithValue("@IsPrinted", false);
                    cmdSetIdentityInsert.Parameters.AddWithValue("@IsResent", false);
                    cmdSetIdentityInsert.Parameters.AddWithValue("@ShowAlways", true);
                    cmdSetIdentityInsert.ExecuteNonQuery();
                    conn.Close();
                }
                // Reads the new row back through the model context by the chosen ID; First throws
                // if no such row is found.
                Order entry = ModelContainer.Orders.Where(o => o.ID == maxID).First();
                // Every text field starts empty rather than null.
                entry.OrderData = new OrderData() { Address = "", Owner = "", Telephone = "", Client = "", Project = "", Email = "", Payment = "", PaymentAddr = "", PaymentPhone = "" };
                if (orders != null)
                {
                    orders.Add(entry);
                }
                // Saves the new OrderData before AddTo attaches the first delivery, which saves
                // again.
                Save();
                // With G as CallDelivery, AddTo takes its branch that builds a default delivery,
                // so the null source is never read.
                AddTo<Order, CallDelivery>(entry, null);
            }
        }

        public override void AddTo<T, G> (T dstEntry, G srcEntry)
        {
            if (typeof(T) == typeof(Order))
            {
                ObservableCollection<CallDelivery> callDeliveries = GetObservableCollection<CallDelivery>((dstEntry as Order).CallDeliveries);
                if (typeof(G) == typeof(CallDelivery))
                {
                    // The delivery starts at the order's Sent time and stays valid for the
                    // DeliveryTime setting; for example, Sent at 09:00 with a two-hour setting
                    // gives ValidTill 11:00.
                    CallDelivery cd = new CallDelivery() { State = false, CallTime = (dstEntry as Order).Sent, ValidTill = (dstEntry as Order).Sent.Add(Properties.Settings.Default.DeliveryTime), Quantity = "0", UniqueID = 0 };
                    if (!(dstEntry as Order).CallDeliveries.Contains(cd))
                    { 
                        (dstEntry as Order).CallDeliveries.Add(cd);
                        Save();
                        // After the save, overwrites the entity with the stored row so values set
                        // by the database are picked up before it is shown.
                        this.ModelContainer.Refresh(RefreshMode.StoreWins, cd);
                        if (callDeliveries != null)
                        {
                            callDeliveries.Add(cd);
                        }
                    }
                } 
                else if (CompareTypes<G, Order>())
                {
                    // Here the order itself is brought back into the current list and its
                    // deliveries are reloaded.
                    Order o = (dstEntry as Order);
                    ObservableCollection<Order> orders = GetObservableCollection<Order>(filteredOrders);
                    if (orders != null && !orders.Contains(o))
                    {
                        // The insert position is the number of listed orders with a smaller ID,
                        // which keeps the list in the ID order GetRange produces; with IDs 5, 9
                        // and 12, order 10 goes in at index 2.
                        int index = orders.Where(ord => ord.ID < o.ID).Count();
                        orders.Insert(index, o);
                    }
                    // ShowAlways lets the order pass the branch rule in later GetRange calls.
                    o.ShowAlways = true;
                    Save();
                    // The navigation collection is refreshed from the store before the displayed
                    // deliveries are cleared and refilled by querying on OrderID.
                    ModelContainer.Refresh(RefreshMode.StoreWins, o.CallDeliveries);
                    ObservableCollection<CallDelivery> cds = GetObservableCollection<CallDelivery>(o.CallDeliveries);
                    if (cds != null) 
                    {
                        cds.Clear();
                        ModelContainer.CallDeliveries.Where(cd => cd.OrderID == o.ID).ToList().ForEach(cd => cds.Add(cd));
                    }
                }
            }
        }

        /// <summary>
        /// Removes the delivery from the displayed collection and from its order, then marks it for
        /// deletion in the context; nothing is saved here. The order is read first, while
        /// entry.Order still refers to it.
        /// </summary>
        public override void Delete<T>(T entry)
        {
            if (CompareTypes<T, CallDelivery>())
            {
                Order o = (entry as CallDelivery).Order;
                GetObservableCollection<CallDelivery>(o.CallDeliveries).Remove(entry as CallDelivery);
                o.CallDeliveries.Remove(entry as CallDelivery);
                ModelContainer.CallDeliveries.DeleteObject(entry as CallDelivery);
            }
        }

        /// <summary>
        /// itemID is tried first as an order ID; if no order matches, it is taken as a call
        /// delivery's SrcUniqueID, and that delivery's order is returned with isExtra set.
        /// </summary>
        public override T Get<T>(int itemID)
        {
            T order = ModelContainer.Orders.Where(o => o.ID == itemID).FirstOrDefault() as T;
            if (order == null)
            {
                // Only deliveries with a CallTime in the last eight days count for this lookup.
                DateTime checkDate = DateTime.Now.AddDays(-8);
                CallDelivery res = ModelContainer.CallDeliveries.Where(cd => cd.SrcUniqueID == itemID && cd.CallTime >= checkDate).FirstOrDefault();
                if (res != null) 
                {
                    if (res.OrderID != null)
                    {
                        isExtra = true;
                        recursiveCall = true;
                        return Get<T>((int)res.OrderID);
                    } 
                }
            } 
            else if (!recursiveCall)
            {
                isExtra = false;
            } 
            else 
            {
                recursiveCall = false;
            }
            return order;
        }

        /// <summary>
        /// Only Client is served, sorted by name; any other type gives null.
        /// </summary>
        public override IEnumerable<T> GetList<T>()
        {
            if (CompareTypes<T, Client>())
            {
                return ModelContainer.Clients.OrderBy(c => c.ClientName).ToList() as IEnumerable<T>;
            }
            return null;
        }

        public override IEnumerable<T> GetRange<T>(object lowerBound, object upperBound)
        {
            // Waits up to three times 100 ms for the lock flag to clear, then goes ahead whether
            // or not it has cleared.
            int n = 3;
            while (ModelContainerHelper.Locked && n > 0)
            {
                --n;
                System.Threading.Thread.Sleep(100);
            }
            // A non-null result from the base class takes priority over the order queries below.
            IEnumerable<T> ret = base.GetRange<T>(lowerBound, upperBound);
            if (ret != null)
            {
                return ret;
            }
            if (CompareTypes<T, Order>())
            {
                ModelContainerHelper.Locked = true;
                try
                {
                    ObservableCollection<Order> orders = null;
                    // Cleared before either mode runs, so the comment search below leaves
                    // filteredOrders empty.
                    filteredOrders.Clear();
                    // The type of lowerBound picks the mode: filter conditions select by date and
                    // branch, while a string is a search in which upperBound, unboxed as a bool,
                    // chooses substring matching (true) or exact matching (false).
                    if (lowerBound.GetType() == typeof(CommonFilterConditions))
                    {
                        CommonFilterConditions cond = (CommonFilterConditions)lowerBound;
                        DateTime lowerDate = cond.StartDate;
                        DateTime upperDate = cond.EndDate;
                        bool allBranches = cond.AllBranches;
                        int branchID = cond.CurrentBranchID;
                        // The comment search returns its own list and skips the notification and
                        // refresh below; it keeps orders whose customer comments contain the text,
                        // or that have a non-empty AlternateID.
                        if (!string.IsNullOrEmpty(cond.UserCommentsFilter))
                        {
                            List<Order> ordersForScanning = new List<Order>();
                            string txt = cond.UserCommentsFilter;
                            ModelContainer.Orders.OrderBy(o => o.ID).Where(o => o.Sent >= lowerDate && o.Sent <= upperDate && (o.CustomerID != null && o.Customer.Comments.IndexOf(txt) != -1 || o.AlternateID != "") && ((allBranches == true || ((allBranches == false && o.BranchID == 0) || o.BranchID == branchID || o.ShowAlways == true || (o.IsResent == true && o.CallDeliveries.Count() > 0 && o.CallDeliveries.Where(cd => cd.ToBranch == 0).Count() > 0)))))
                                .ToList().ForEach(oo => { ordersForScanning.Add(oo); });
                            return ordersForScanning as IEnumerable<T>;
                        } 
                        // Branch rule: AllBranches passes every order; otherwise an order passes
                        // if its branch is 0 or the current branch, if it has ShowAlways, or if it
                        // is resent and has a delivery with ToBranch 0.
                        ModelContainer.Orders.OrderBy(o => o.ID)
                        .Where(o => (o.Sent >= lowerDate)
                                && (o.Sent <= upperDate)
                                && ((allBranches == true || ((allBranches == false && o.BranchID == 0) || o.BranchID == branchID || o.ShowAlways == true || (o.IsResent == true && o.CallDeliveries.Count() > 0 && o.CallDeliveries.Where(cd => cd.ToBranch == 0).Count() > 0)))))
                            .ToList()
                                .ForEach(oo => { filteredOrders.Add(oo); });
                        // Assigns the same instance back only to raise the change notification.
                        FilteredOrders = filteredOrders;
                        orders = GetObservableCollection<Order>(filteredOrders);
                        if (orders != null)
                        {
                            // Clears the deliveries shown for the orders currently in view before
                            // the view itself is emptied and refilled.
                            orders.ToList().ForEach(oo => { ObservableCollection<CallDelivery> cds = GetObservableCollection<CallDelivery>(oo.CallDeliveries); if (cds != null) {cds.Clear();} });
                            orders.Clear();
                            filteredOrders.ForEach(o => 
                                    {
                                        orders.Add(o); 
                                        // Reloads each order's deliveries by OrderID; a delivery
                                        // that cannot be attached is skipped by the empty catch so
                                        // the rest still load, and the final Refresh makes the
                                        // stored values win.
                                        foreach (CallDelivery cd in ModelContainer.CallDeliveries.Where(cd => cd.OrderID == o.ID))
                                        {
                                            try
                                            {
                                                ModelContainer.Attach(cd);
                                                if (!o.CallDeliveries.Contains(cd))
                                                {
                                                    o.CallDeliveries.Add(cd);
                                                }
                                            } 
                                            catch 
                                            { 
                                            }
                                        }
                                        ModelContainer.Refresh(RefreshMode.StoreWins, o.CallDeliveries); 
                                    });
                        }
                    }
                    else if (lowerBound.GetType() == typeof(string))
                    {
                        int lowerBoundInt = 0;
                        String lowerBoundStr = lowerBound.ToString().Trim();
                        // A numeric search matches against the order ID or the AlternateID.
                        if (int.TryParse(lowerBoundStr, out lowerBoundInt))
                        {
                            if ((bool)upperBound)
                            {
                                // The ID is converted to text in SQL so that any substring
                                // matches; "123" finds order 10001234. The untrimmed lowerBound is
                                // used, and at most 500 orders are returned, lowest IDs first.
                                ModelContainer.Orders.OrderBy(o => o.ID)
                                    .Where(o => (SqlFunctions.StringConvert((double)o.ID).IndexOf((string)lowerBound) != -1) || 
                                            (o.AlternateID.IndexOf((string)lowerBound) != -1))
                                    .Take(500)
                                    .ToList()
                                    .ForEach(oo => { filteredOrders.Add(oo); });
                            
                            }
                            else 
                            {
                                // Exact mode needs the ID to equal the parsed number or the
                                // AlternateID to equal the text.
                                ModelContainer.Orders.OrderBy(o => o.ID)
                                    .Where(o => (lowerBoundInt == o.ID) || (o.AlternateID == (string)lowerBound))
                                        .ToList()
                                            .ForEach(oo => { filteredOrders.Add(oo); });
                            }
                        } 
                        else if ((bool)upperBound)
                        {
                            // A name search looks at the architect's and the customer's client
                            // names; when there is no customer it looks at OrderData.Payment, and
                            // when there is no architect at OrderData.Owner. At most 500 orders
                            // are returned.
                            ModelContainer.Orders.OrderBy(o => o.ID)
                                .Where(o => ((o.ArchitectID != null && o.Architect.ClientName.IndexOf(lowerBoundStr) != -1) || 
                                             (o.CustomerID != null && o.Customer.ClientName.IndexOf(lowerBoundStr) != -1) ||
                                             (o.CustomerID == null && o.OrderData.Payment.IndexOf(lowerBoundStr) != -1) ||
                                             (o.ArchitectID == null && o.OrderData.Owner.IndexOf(lowerBoundStr) != -1)))
                                    .Take(500)
                                    .ToList()
                                        .ForEach(oo => { filteredOrders.Add(oo); });
                        }
                        else 
                        {
                            // The same fields as the substring search, but compared for equality
                            // and with no 500-order cap.
                            ModelContainer.Orders.OrderBy(o => o.ID)
                                .Where(o => ((o.ArchitectID != null && o.Architect.ClientName == lowerBoundStr) || 
                                             (o.CustomerID != null && o.Customer.ClientName == lowerBoundStr) ||
                                             (o.CustomerID == null && o.OrderData.Payment == lowerBoundStr) ||
                                             (o.ArchitectID == null && o.OrderData.Owner == lowerBoundStr)))
                                    .ToList()
                                        .ForEach(oo => { filteredOrders.Add(oo); });
                        }
                        // Notifies and reloads the view in the same way as the date filter above.
                        FilteredOrders = filteredOrders;
                        orders = GetObservableCollection<Order>(filteredOrders);
                        if (orders != null)
                        {
                            orders.ToList().ForEach(oo => { ObservableCollection<CallDelivery> cds = GetObservableCollection<CallDelivery>(oo.CallDeliveries); if (cds != null) {cds.Clear();} });
                            orders.Clear();
                            filteredOrders.ForEach(o => 
                                    {
                                        orders.Add(o); 
                                        foreach (CallDelivery cd in ModelContainer.CallDeliveries.Where(cd => cd.OrderID == o.ID))
                                        {
                                            try
                                            {
                                                ModelContainer.Attach(cd);
                                                if (!o.CallDeliveries.Contains(cd))
                                                {
                                                    o.CallDeliveries.Add(cd);
                                                }
                                            } 
                                            catch 
                                            { 
                                            }
                                        }
                                        ModelContainer.Refresh(RefreshMode.StoreWins, o.CallDeliveries); 
                                    });
                        }
                    }
                    // Both non-comment modes return the shared list itself, not a copy.
                    return filteredOrders as IEnumerable<T>;
                }
                finally
                {
                    // The lock is released on every exit from the order branch, including the
                    // early return of the comment search and any exception.
                    ModelContainerHelper.Locked = false;
                }
            }
            // Types other than Order yield null once the base class has declined them.
            return null;
        }

        public override long GetCount<T>()
        {
            // Counts every order in the store, whatever T is.
            return ModelContainer.Orders.Count();
        }

        /// <summary>
        /// Does nothing for any type pair.
        /// </summary>
        public override void DeleteFrom<T, G>(T srcEntry, G dstEntry)
        {
        }

        /// <summary>
        /// Clears IsBindedToCustomer on every bound order whose Payment text equals src's, src
        /// included when it is bound, and saves only when at least one order matched; the count and
        /// the loop each run the query against the store.
        /// </summary>
        public void BreakBinding(Order src)
        {
            string payment = src.OrderData.Payment;
            IQueryable<Order> orders = ModelContainer.Orders.Where(o => o.IsBindedToCustomer == true  && o.OrderData.Payment == payment);
            if (orders.Count() > 0)
            {
                foreach (Order o in orders)
                {
                    o.IsBindedToCustomer = false;
                }
                Save();
            }
        }
    }
}
