/*
 * Pages clients, orders, waybills and couriers out of one shared Entity Framework context. The
 * query is chosen by the requested entity type and by the runtime type of the bounds, and every
 * returned entity is refreshed from the store so cached instances carry current database values.
 * Subclasses supply the add, get, delete and count members, while this base owns the context, the
 * save and cancel helpers and the events. Client search runs on its own thread and hands each page
 * to a WPF dispatcher, which fills an observable collection that is returned before it is filled.
 * A private flag and a lock on the context coordinate that thread with the dispatcher-side
 * refreshes, and order queries record their unpaged total for later reading.
 */
namespace DeliveryMaster.DataModel
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Data.Objects.SqlClient;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    #endregion Using Directives

    /// <summary>
    /// Base for the data providers: derived classes implement the abstract entity operations, and
    /// GetRange here serves paged reads for four entity types.
    /// </summary>
    public abstract class DataProviderBase : IDataProvider, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by derived classes and only read back through GetIsExtra.
        /// </summary>
        protected bool isExtra;

        /// <summary>
        /// Класс, предоставляющий доступ к хранилищу данных.
        /// </summary>
        public DataProviderBase()
        {
            // Every provider takes the one context held by the helper singleton, so entities
            // loaded by different providers are tracked by the same ObjectContext.
            ModelContainer = ModelContainerHelper.Instance.ModelContainer;
        }

        public abstract void Add<T>() where T : class;

        public abstract void AddTo<T, G>(T dstEntry, G srcEntry)
            where T : class
            where G : class;

        public abstract void Delete<T>(T entry) where T : class;

        public abstract T Get<T>(int itemID) where T : class;

        public abstract IEnumerable<T> GetList<T>() where T : class;

        public abstract long GetCount<T>() where T : class;

        public abstract void DeleteFrom<T, G>(T srcEntry, G dstEntry)
            where T : class
            where G : class;

        public bool GetIsExtra()
        {
            return this.isExtra;
        }

        /// <summary>
        /// Выводить архивные значения
        /// </summary>
        public bool ShowArchived
        {
            get;
            set;
        }

        // Событие ошибки сохранения данных
        public event EventHandler OnSaveFailed;

        protected void OnSaveFailedWarpper()
        {
            if (this.OnSaveFailed != null)
            {
                OnSaveFailed(this, null);
            }
        }

        /// <summary>
        /// Holds the total number of matching orders before Skip/Take; only the order branch of
        /// GetRange writes it, so it keeps its old value after client, waybill or courier queries.
        /// </summary>
        private long lastQueryCount;
        public long GetLastQueryCount()
        {
            return this.lastQueryCount;
        }

        /// <summary>
        /// Raised from the client search thread when its query throws; handlers may therefore run
        /// off the UI thread.
        /// </summary>
        public event UnhandledExceptionEventHandler HandleException;

        public virtual bool NeedRefresh
        {
            get;
            set;
        }

        /// <summary>
        /// Page size for client search, used as the Take count on each pass of the background loop.
        /// </summary>
        public int DisplayClientCount
        {
            get;
            set;
        }

        public DeliveryMasterModelContainer ModelContainer
        {
            get
            {
                // A connection in the Broken state is reopened before the context is handed out,
                // so callers get the context back with its connection reopened.
                if (dmc.Connection.State == ConnectionState.Broken)
                {
                    dmc.Connection.Close();
                    dmc.Connection.Open();
                }

                return this.dmc;
            }

            set
            {
                this.dmc = value;
            }
        }

        /// <summary>
        /// Saving goes through the shared helper rather than this context directly, so all
        /// providers commit through the same path.
        /// </summary>
        public virtual void Save()
        {
            ModelContainerHelper.Instance.SafeSaveChanges();
        }

        public virtual void Cancel<T>(T entry) where T : class
        {
            if (entry != null)
            {
                // Overwrites the entity's current values with those in the database, dropping
                // unsaved edits; a null entry is ignored.
                this.ModelContainer.Refresh(RefreshMode.StoreWins, entry);
            }
        }

        public virtual IEnumerable<T> GetRange<T>(object lowerBound, object upperBound)
            where T : class
        {
            // Passes no additional filter, so for orders neither filter branch runs, the result
            // stays null and null is returned.
            return GetRange<T>(lowerBound, upperBound, null);
        }

        /// <summary>
        /// lowerBound and upperBound mean different things per branch: for paged reads lowerBound
        /// is the number of rows to skip and upperBound the page size, e.g. 40 and 20 return rows
        /// 41 to 60; for client search lowerBound is the search text and upperBound supplies the
        /// dispatcher. Any unmatched type combination returns null.
        /// </summary>
        public virtual IEnumerable<T> GetRange<T>(object lowerBound, object upperBound, object additionalFilter)
            where T : class
        {
            System.GC.Collect();

            // Client requests branch on the runtime type of lowerBound: text, SearchData or an int
            // offset.
            if (this.CompareTypes<T, Client>())
            {
                if (lowerBound.GetType() == typeof(string))
                {
                    // A bare string becomes a non-internal search with no range, i.e. a prefix
                    // match on the client name.
                    return this.GetRange<T>(new SearchData() { Internal = false, SearchString = lowerBound.ToString() }, upperBound);
                }
                else if (lowerBound.GetType() == typeof(SearchData))
                {
                    SearchData sd = lowerBound as SearchData;
                    // Lowercased once here; the queries lowercase ClientName the same way, so
                    // matching ignores case.
                    string searchString = sd.SearchString.ToLower();
                    bool inter = sd.Internal;

                    ObservableCollection<Client> clientCollection = new ObservableCollection<Client>();

                    int position = 0;
                    int startID = Int32.MaxValue;
                    // With no range given, startID is Int32.MaxValue and endID is 0, so the
                    // exclusion test in the queries matches no client and nothing is excluded.
                    int endID = 0;

                    if (!String.IsNullOrEmpty(sd.Range))
                    {
                        // A range such as "100-200" gives startID 100 and endID 200, and clients
                        // numbered 100 through 200 are left out of the results; a single number
                        // leaves out that client alone.
                        string[] range = sd.Range.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        startID = Convert.ToInt32(range[0].Trim());
                        endID = Convert.ToInt32(range[range.Length - 1].Trim());
                    }

                    // The query runs on a new thread so the caller gets the collection back at
                    // once; the collection fills later on the dispatcher thread.
                    Thread thr = new Thread(new ParameterizedThreadStart(
                        (o) =>
                        {
                            // Raised while the thread queries the shared context; the dispatcher
                            // callbacks below poll this flag, and take the context's lock, before
                            // touching the context.
                            _lock = true;

                            DeliveryMasterModelContainer dmc = this.ModelContainer;
                            try
                            {

                                do
                                {
                                    List<Client> result = null;

                                    // The shared context is used by one thread at a time: the
                                    // dispatcher callbacks take the same lock around their refresh.
                                    lock (dmc)
                                    {
                                        // Internal search matches the text anywhere in the name or in
                                        // the client number as text, skipping clients numbered 0;
                                        // otherwise the name must start with the text.
                                        if (inter)
                                        {
                                            // Поиск по внутренним наименованиям клиента
                                            result = (from c in (from c in dmc.Clients where c.IsVisible == true select c)
                                                      where (c.ClientName.ToLower().IndexOf(searchString) >= 0
                                                            || (SqlFunctions.StringConvert((double?)c.ClientNum).Contains(searchString) && c.ClientNum != 0))
                                                                && !(c.ClientNum >= startID && c.ClientNum <= endID)
                                                      orderby c.ClientName ascending
                                                      select c).Skip(position).Take(this.DisplayClientCount).ToList();
                                        }
                                        else
                                        {
                                            // Поиск по начальным буквам клиента
                                            result = (from c in (from c in dmc.Clients where c.IsVisible == true select c)
                                                      where c.ClientName.ToLower().IndexOf(searchString) == 0
                                                            && !(c.ClientNum >= startID && c.ClientNum <= endID)
                                                      orderby c.ClientName ascending
                                                      select c).Skip(position).Take(this.DisplayClientCount).ToList();
                                        }
                                    }

                                    // An empty page ends the search; a DisplayClientCount of 0
                                    // yields Take(0), so nothing is fetched.
                                    if (result == null || result.Count == 0)
                                    {
                                        break;
                                    }

                                    (upperBound as DispatcherObject).Dispatcher.BeginInvoke(new Action(() => 
                                    {
                                        // Runs on the dispatcher of the object passed as
                                        // upperBound, so the observable collection is only changed
                                        // on that thread.
                                        result.ForEach(c => 
                                        {
                                            int lastTry = 0;

                                            // Polls the flag every 100 ms for at most 10 tries,
                                            // about one second, then continues whether or not the
                                            // flag was cleared.
                                            while (_lock)
                                            {
                                                lastTry++;
                                                Thread.Sleep(100);
                                                if (lastTry == 10)
                                                {
                                                    break;
                                                }
                                            }

                                            // Taken around the refresh, with the context's lock, so
                                            // the background query and this refresh do not use the
                                            // context at the same moment.
                                            _lock = true;

                                            try
                                            {
                                                // A failed refresh is ignored and the client is
                                                // still added with whatever values the context
                                                // already held.
                                                lock (dmc)
                                                {
                                                    this.ModelContainer.Refresh(RefreshMode.StoreWins, c);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            
                                            _lock = false;

                                            // Clients arrive in the collection in the query's name
                                            // order, one per callback item.
                                            clientCollection.Add(c);
                                        });
                                    }));

                                    // The next page follows; the empty page above ends the loop.
                                    position += this.DisplayClientCount;
                                } while (true);
                            }
                            catch (Exception ex)
                            {
                                // Query errors are reported through HandleException instead of
                                // escaping the thread.
                                RaiseHandleException(ex);
                            }
                            finally
                            {
                                // Cleared in finally so a failed query cannot leave the dispatcher
                                // callbacks waiting on it.
                                _lock = false;
                            }
                        })
                    );

                    int lastTry1 = 0;

                    // Waits up to about one second for an earlier search thread to release the
                    // flag before starting this one.
                    while (_lock)
                    {
                        lastTry1++;
                        Thread.Sleep(100);
                        if (lastTry1 == 10)
                        {
                            break;
                        }
                    }

                    thr.Start();

                    // T is Client in this branch, so the cast yields the live collection rather
                    // than null.
                    return clientCollection as IEnumerable<T>;
                }
                else if (lowerBound.GetType() == typeof(int))
                {
                    // An int lowerBound pages visible clients by ID: skip lowerBound, take
                    // upperBound.
                    List<Client> result = (from c2 in this.ModelContainer.Clients
                                           where c2.IsVisible == true
                                           orderby c2.ID ascending
                                           select c2).Skip((int)lowerBound).Take((int)upperBound).ToList<Client>();

                    // Reloads each client from the store so instances already tracked by the
                    // shared context do not keep stale values.
                    result.ForEach(c => this.ModelContainer.Refresh(RefreshMode.StoreWins, c));

                    return result as IEnumerable<T>;
                }
            }
            else if (this.CompareTypes<T, Order>() && lowerBound.GetType() == typeof(int))
            {
                // Set while orders are queried and refreshed, and cleared when the call ends, also
                // when a query throws.
                ModelContainerHelper.Locked = true;
                try
                {
                    List<Order> result = null;

                    // Date and branch filter: orders sent between StartDate and EndDate inclusive,
                    // newest first.
                    if (additionalFilter is CommonFilterConditions)
                    {
                        CommonFilterConditions cfc = (CommonFilterConditions)additionalFilter;

                        DateTime lowerDate = cfc.StartDate;
                        DateTime upperDate = cfc.EndDate;
                        bool allBranches = cfc.AllBranches;
                        int branchID = cfc.CurrentBranchID;

                        // Unless all branches are wanted, an order passes if it has branch 0, belongs
                        // to the current branch, is marked ShowAlways, or is resent with at least one
                        // call delivery to branch 0.
                        IQueryable<Order> orders = (from    o in (from o in this.ModelContainer.Orders orderby o.Sent descending select o)
                                                    where   o.Sent >= lowerDate && o.Sent <= upperDate
                                                            && ((allBranches == true) || ((allBranches == false) && 
                                                                ((o.BranchID == 0) || 
                                                                 ((o.BranchID == branchID) || 
                                                                  (o.ShowAlways == true) || 
                                                                  (o.IsResent == true && o.CallDeliveries.Count>0 && o.CallDeliveries.Where(cd => cd.ToBranch == 0).Count() > 0) ) ) ) )
                                                    select o);

                        // Counted before paging, so GetLastQueryCount reports the full match total for
                        // the pager.
                        this.lastQueryCount = orders.Count();

                        result = orders.Skip((int)lowerBound).Take((int)upperBound).ToList<Order>();
                    }
                    else if (additionalFilter is OrderFilterConditions)
                    {
                        int lowerBoundInt;

                        // Text search: trimmed text that parses as an integer is treated as an order
                        // number, anything else as a name.
                        string lbnd = ((OrderFilterConditions)additionalFilter).SearchText.Trim();

                        if (int.TryParse(lbnd, out lowerBoundInt))
                        {
                            if (((OrderFilterConditions)additionalFilter).InnerSearch)
                            {
                                // Inner numeric search matches the digits anywhere in the ID rendered
                                // as text or in AlternateID, so "12" also finds order 312.
                                IQueryable<Order> orders = (from o in (from o in this.ModelContainer.Orders orderby o.Sent descending select o)
                                                            where (SqlFunctions.StringConvert((double?)o.ID).IndexOf(lbnd) != -1 || o.AlternateID.IndexOf(lbnd) != -1)
                                                            select o);

                                this.lastQueryCount = orders.Count();

                                result = orders.Skip((int)lowerBound).Take((int)upperBound).ToList<Order>();
                            }
                            else
                            {
                                // Exact numeric search: the order ID must equal the number or
                                // AlternateID must equal the text.
                                IQueryable<Order> orders = (from o in (from o in this.ModelContainer.Orders orderby o.Sent descending select o)
                                                            where   (lowerBoundInt == o.ID || o.AlternateID == lbnd)
                                                            select o);

                                this.lastQueryCount = orders.Count();

                                result = orders.Skip((int)lowerBound).Take((int)upperBound).ToList<Order>();
                            }
                        }
                        else
                        {
                            string lowerBoundStr = lbnd;

                            if (((OrderFilterConditions)additionalFilter).InnerSearch)
                            {
                                // Name search looks at the architect and customer client names,
                                // falling back to the Owner and Payment fields of OrderData when no
                                // architect or customer is linked; inner search matches a substring,
                                // otherwise the whole value must be equal.
                                IQueryable<Order> orders = (from o in (from o in this.ModelContainer.Orders orderby o.Sent descending select o)
                                                            where   ((o.ArchitectID.HasValue && o.Architect.ClientName.IndexOf(lowerBoundStr) != -1) ||
                                                                    (o.CustomerID.HasValue && o.Customer.ClientName.IndexOf(lowerBoundStr) != -1) ||
                                                                    (!o.CustomerID.HasValue && o.OrderData.Payment.IndexOf(lowerBoundStr) != -1) ||
                                                                    (!o.ArchitectID.HasValue && o.OrderData.Owner.IndexOf(lowerBoundStr) != -1))
                                                            select o);

                                this.lastQueryCount = orders.Count();

                                result = orders.Skip((int)lowerBound).Take((int)upperBound).ToList<Order>();
                            }
                            else
                            {
                                IQueryable<Order> orders = (from o in (from o in this.ModelContainer.Orders orderby o.Sent descending select o)
                                                            where   ((o.ArchitectID.HasValue && o.Architect.ClientName == lowerBoundStr) ||
                                                                    (o.CustomerID.HasValue && o.Customer.ClientName == lowerBoundStr) ||
                                                                    (!o.CustomerID.HasValue && o.OrderData.Payment == lowerBoundStr) ||
                                                                    (!o.ArchitectID.HasValue && o.OrderData.Owner == lowerBoundStr))
                                                            select o);

                                this.lastQueryCount = orders.Count();

                                result = orders.Skip((int)lowerBound).Take((int)upperBound).ToList<Order>();
                            }
                        }
                    }

                    // Tracks whether the full refresh below ran, so the plain refresh is not applied
                    // twice.
                    bool done = false;

                    // Обновление объектов выбранного диапазона в контексте данных пользователя
                    if (result != null && additionalFilter != null && !((CommonFilterConditionsBase)additionalFilter).OnScroll)
                    {
                        // Skipped while scrolling; otherwise each order's call deliveries are loaded
                        // by OrderID, attached, refreshed and linked to the order if missing, with any
                        // failure for one delivery ignored.
                        result.ForEach(c => {
                                               List<CallDelivery> cd = (from c1 in this.ModelContainer.CallDeliveries where c1.OrderID == c.ID select c1).ToList<CallDelivery>();

                                               if (cd != null)
                                               {
                                                   cd.ForEach(cd1 => 
                                                                  {
                                                                      try
                                                                      {
                                                                          this.ModelContainer.Attach(cd1);
                                                                          this.ModelContainer.Refresh(RefreshMode.StoreWins, cd1);

                                                                          // Guards against adding the same delivery twice to
                                                                          // the order's collection.
                                                                          if (!c.CallDeliveries.Contains(cd1))
                                                                          {
                                                                              c.CallDeliveries.Add(cd1);
                                                                          }
                                                                      }
                                                                      catch { }
                                                                  });
                                               }

                                               // The order itself is refreshed after its deliveries,
                                               // so its own fields also come from the store.
                                               this.ModelContainer.Refresh(RefreshMode.StoreWins, c);
                                           });

                        done = true;
                    }

                    // On scroll the orders are still reloaded from the store, but their call
                    // deliveries are not.
                    if (!done && result != null)
                    {
                        result.ForEach(c => this.ModelContainer.Refresh(RefreshMode.StoreWins, c));
                    }

                    return result as IEnumerable<T>;
                }
                finally
                {
                    ModelContainerHelper.Locked = false;
                }
            }
            else if (this.CompareTypes<T, WayBill>() && lowerBound.GetType() == typeof(int))
            {
                // Waybills are paged by ascending ID with no filter.
                List<WayBill> result = (from   c in (from c in this.ModelContainer.WayBills orderby c.ID ascending select c)
                                        select c).Skip((int)lowerBound).Take((int)upperBound).ToList<WayBill>();

                result.ForEach(c => this.ModelContainer.Refresh(RefreshMode.StoreWins, c));

                return result as IEnumerable<T>;
            }
            else if (this.CompareTypes<T, Courier>() && lowerBound.GetType() == typeof(int))
            {
                // ShowArchived is copied to a local so the query uses its value at the moment of
                // the call.
                bool tempShowArchived = this.ShowArchived;

                // With ShowArchived false only couriers with Archive false pass; with it true both
                // archived and active couriers are returned.
                List<Courier> result = (from   cc in this.ModelContainer.Couriers
                                        where cc.Archive == false || (tempShowArchived ? cc.Archive == true : cc.Archive == false)
                                        orderby cc.ID ascending
                                        select cc).Skip((int)lowerBound).Take((int)upperBound).ToList<Courier>();

                result.ForEach(c => this.ModelContainer.Refresh(RefreshMode.StoreWins, c));

                return result as IEnumerable<T>;
            }

            // Reached for unsupported entity types or a non-int lowerBound outside the client
            // branch.
            return null;
        }

        /// <summary>
        /// Exact type equality, so a type derived from G does not match.
        /// </summary>
        protected bool CompareTypes<T, G>()
            where T : class
            where G : class
        {
            return typeof(T) == typeof(G);
        }

        /// <summary>
        /// Wraps the exception as non-terminating and does nothing when no handler is attached.
        /// </summary>
        protected void RaiseHandleException(Exception ex)
        {
            if (this.HandleException != null)
            {
                this.HandleException(this, new UnhandledExceptionEventArgs(ex, false));
            }
        }

	    public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Reloads every tracked entity that has a key, in any of the four states, with store
        /// values winning, discarding all unsaved local edits in the shared context; added
        /// entities, whose keys are still temporary, are not in the store and are left as they are.
        /// </summary>
        protected void RefreshAll()
        {
            IEnumerable<object> refreshableObjects = (from entry in this.ModelContainer.ObjectStateManager.GetObjectStateEntries(EntityState.Added | EntityState.Deleted | EntityState.Modified | EntityState.Unchanged)
                                                      where entry.EntityKey != null && !entry.EntityKey.IsTemporary
                                                      select entry.Entity);

            // All the collected entities are refreshed in one Refresh call against the store.
            this.ModelContainer.Refresh(RefreshMode.StoreWins, refreshableObjects);
        }

        /// <summary>
        /// Backing field of ModelContainer; the getter reads it without a null check, so it must be
        /// set before use, as the constructor does.
        /// </summary>
        private DeliveryMasterModelContainer dmc;
        /// <summary>
        /// Shared between the client search thread and its dispatcher callbacks; it carries no
        /// memory barriers, only plain reads and writes.
        /// </summary>
        private bool _lock;
    }
}
