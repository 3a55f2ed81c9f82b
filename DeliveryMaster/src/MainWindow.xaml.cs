/*
 * Runs the application's main window. The constructor reads persisted settings, binds the clients,
 * couriers, orders, call-delivery and way-bill controls to their data providers, and creates a
 * background order loader and two thread-pool timers whose callbacks run on the UI dispatcher. One
 * timer checks every 10 seconds whether order downloading runs elsewhere. The other, once started,
 * refreshes and resynchronises clients. When tracking is enabled, call-delivery and way-bill
 * changes are copied into remote tracking tables over a MySQL connection, with up to three
 * attempts. The Settings menu stops the loader and timers, shows the settings dialog, then pushes
 * the settings back into the controls and restarts everything in the startup order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Reflection;
using System.Data.EntityClient;
using DeliveryMaster.DataModel;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using DeliveryMaster.Controls;
using System.Windows.Threading;
using DeliveryMaster.Tools;
using DeliveryMaster.Properties;
using System.Web;
using System.Deployment.Application;
using System.Threading;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.IO;

namespace DeliveryMaster
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow:ICloseNotifcationTimerStopper, ISpecialOrderLoader, INotifyPropertyChanged
    {
        /// <summary>
        /// Downloads orders in the background. TryStartOrderLoading starts it once the OM
        /// connection test has passed and at least one client exists, and the Settings menu stops
        /// it with Finish. Both of its event handlers go through the Dispatcher before they touch
        /// controls or the log.
        /// </summary>
        OrderLoader backgroundOrderLoader;
        /// <summary>
        /// Built with only a callback, so it stays idle until MainWindow_Loaded or the Settings
        /// menu calls Change with SynchronizeInterval seconds. That happens only when
        /// AutoSynchronizeClients and IsCMInstalled are both set.
        /// </summary>
        System.Threading.Timer clientSynchroTimer;
        /// <summary>
        /// Once started it runs CheckLoading at once and then every 10000 ms. It is stopped with
        /// Timeout.Infinite while the settings dialog is open.
        /// </summary>
        System.Threading.Timer checkLoadingTimer;

        /// <summary>
        /// Registered without metadata, so the value starts as false. CheckAvailCouriersAdLoading
        /// clears it after a successful courier query, and UpdateStatusCounts sets it when a
        /// context cannot be created.
        /// </summary>
        public static readonly DependencyProperty ConnectionFailedProperty =
          DependencyProperty.Register("ConnectionFailed", typeof(bool), typeof(MainWindow));
        
        /// <summary>
        /// Shows the notLoadingOrders marker when this instance does not download orders itself and
        /// the shared GlobalSettings row named OrderDownloaderWorks is missing or false; otherwise
        /// hides it. It changes an element's Visibility, which is why checkLoadingTimer queues it
        /// on the Dispatcher.
        /// </summary>
        void CheckLoading()
        {
            if (!Settings.Default.EnableOrderDownloading)
            {
                try
                {
                    using (DeliveryMasterModelContainer ctx = ModelContainerManager.GetContainer())
                    {
                        var setting = ctx.GlobalSettings.Where(g => g.Name == "OrderDownloaderWorks").FirstOrDefault();
                        // A missing row counts as false. Boolean.Parse accepts only true or false
                        // text, in any case and with surrounding spaces. Any other value throws
                        // FormatException, which the catch below logs, and the marker keeps its
                        // previous state.
                        if (setting == null || !Boolean.Parse(setting.Value))
                        {
                            notLoadingOrders.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            notLoadingOrders.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
                catch (Exception exc)
                {
                    ((App)App.Current).LogEntries.Add(new CustomLogEntry() { EntryType = LogEntryType.Error, Exception = exc, MessageBrief = exc.Message });
                }
            }
            else
            {
                // Downloading is enabled in this instance, so the marker is hidden whatever the
                // shared flag says.
                notLoadingOrders.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// CLR wrapper over ConnectionFailedProperty, so bindings and code read and write the same
        /// value.
        /// </summary>
        public bool ConnectionFailed
        {
            get { return (bool)GetValue(ConnectionFailedProperty); }
            set { SetValue(ConnectionFailedProperty, value); }
        }

        /// <summary>
        /// Sets Login and Passwd of every courier whose Archive is not true to the selected branch
        /// followed by the courier ID padded to at least two digits. For example, branch 3 with ID
        /// 7 gives 307, and ID 123 gives 3123. The list is loaded with ToList before the change,
        /// and one SaveChanges writes every change. It runs at startup and after the settings
        /// dialog, so a branch change reaches the couriers.
        /// </summary>
        private void UpdateCourierPasswords()
        {
            using (DeliveryMasterModelContainer ctx = ModelContainerManager.GetContainer())
            {
                ctx.Couriers.Where(c => c.Archive != true).ToList().ForEach(
                    c => c.Login = c.Passwd = Settings.Default.SelectedBranch + String.Format("{0:D2}", c.ID));
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Order matters here. Persisted parameters are checked before any setting is read, and
        /// InitializeComponent must run before UpdateBranchID and the wiring below touch the named
        /// controls.
        /// </summary>
        public MainWindow()
        {
            //  First of all we check parameters
            Settings.Default.CheckPersistentParameters();
            Settings.Default.CustomLogVisibility = Visibility.Collapsed;
            // These thresholds are static on CallDelivery, so they apply to every call delivery in
            // the process.
            CallDelivery.WarningCallTime = Settings.Default.CallTimeWarn;
            CallDelivery.WarningDeliveryTime = Settings.Default.DeliveryTimeWarn;
            this.InitializeComponent();
            UpdateBranchID();
            backgroundOrderLoader = new OrderLoader();
            backgroundOrderLoader.ExceptionOccured += new UnhandledExceptionEventHandler(backgroundOrderLoader_ExceptionOccured);
            backgroundOrderLoader.NewOrdersReceived += new NewOrdersReceivedEventHandler(backgroundOrderLoader_NewOrdersReceived);
            ((App)(App.Current)).TryUpdateLoadingState(true);
            // The callback runs on a thread-pool thread and CheckLoading changes a UI element, so
            // the call is queued on this window's Dispatcher.
            checkLoadingTimer = new System.Threading.Timer(
                o =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CheckLoading();
                    }));
                });
            // Due time 0 runs the first check at once, and period 10000 repeats it every 10
            // seconds.
            checkLoadingTimer.Change(0, 10000);
            // The control wiring is one block. Any exception skips the rest of the wiring, is
            // shown in one message box with the inner exception appended, and the constructor
            // continues.
            try
            {
                UpdateCourierPasswords();
                clientsControl.DataProvider = new ClientControlDataProvider();
                // Clients can be edited in this window only when IsCMInstalled is false.
                clientsControl.IsClientEditingEnabled = !Settings.Default.IsCMInstalled;
                clientsControl.UpdateVisuals();
                clientsControl.DataProvider.DisplayClientCount = Settings.Default.DisplayClientCount;
                clientsControl.PromptSecurityPassword += new RoutedEventHandler(clientsControl_PromptSecurityPassword);
                clientsControl.Range = Settings.Default.Range;
                Settings.Default.Persistence.CopyOrTrigger(Settings.Default.Persistence);
                couriersControl.DataProvider = new CourierControlDataProvider() { ShowArchived = !Settings.Default.DontShowArchivedCouriers };
                couriersControl.DataProvider.DisplayClientCount = Settings.Default.DisplayClientCount;
                // The courier control's DataContext follows the provider's FilteredCouriers, so
                // the control shows whatever the provider currently filters. Orders, call
                // deliveries and way bills use the same pattern.
                Binding couriersBinding = new Binding
                {
                    Path = new PropertyPath("FilteredCouriers"),
                    Source = couriersControl.DataProvider,
                    Mode = BindingMode.TwoWay
                };
                couriersControl.SetBinding(DataContextProperty, couriersBinding);
                couriersControl.Added += new Action(couriersControl_Added);
                ordersControl.DataProvider = new OrderControlDataProvider();
                ordersControl.DataProvider.DisplayClientCount = Settings.Default.DisplayClientCount;
                ordersControl.OnBreakBinding += new BreakBindingDelegate(ordersControl_OnBreakBinding);
                ordersControl.Range = Settings.Default.Range;
                ordersControl.IsAltCentral = Settings.Default.IsAltCentral;
                ordersControl.IsAltBlockedUsers = Settings.Default.IsAltBlockedUsers;
                ordersControl.ChromePrinting = Settings.Default.ChromePrinting;
                ordersControl.ScanPath = Settings.Default.ScanPath;
                ordersControl.CompanyName = Settings.Default.CompanyName;
                ordersControl.NeedSinging = Settings.Default.NeedSigning;
                ordersControl.NeedSigningAlways = Settings.Default.NeedSigningAlways;
                Binding ordersBinding = new Binding
                {
                    Path = new PropertyPath("FilteredOrders"),
                    Source = ordersControl.DataProvider,
                    Mode = BindingMode.TwoWay
                };
                ordersControl.SetBinding(DataContextProperty, ordersBinding);
                ordersControl.SecuredAction += new SecuredActionDelegate(ordersControl_SecuredAction);
                ordersControl.CallDeliveryAdded += new CallDeliveryAddedDelegate(ordersControl_CallDeliveryAdded);
                ordersControl.CallDeliveryDeleted += new CallDeliveryDeletedDelegate(ordersControl_CallDeliveryDeleted);
                // These one-way bindings read Settings.Default and are shared by the orders,
                // call-delivery and way-bill controls. Changes that Settings reports reach those
                // controls without being assigned again after the dialog.
                Binding isCentral = new Binding
                {
                    Path = new PropertyPath("IsCentralBranch"),
                    Source = Settings.Default,
                    Mode = BindingMode.OneWay
                };
                Binding branchList = new Binding
                {
                    Path = new PropertyPath("BranchList"),
                    Source = Settings.Default,
                    Mode = BindingMode.OneWay
                };
                Binding printPassword = new Binding
                {
                    Path = new PropertyPath("DisabledPassword"),
                    Source = Settings.Default,
                    Mode = BindingMode.OneWay
                };
                ordersControl.SetBinding(OrdersControl.IsCentralProperty, isCentral);
                ordersControl.SetBinding(OrdersControl.BranchListProperty, branchList);
                ordersControl.SetBinding(OrdersControl.PrintPasswordProperty, printPassword);
                // The window itself is the ISpecialOrderLoader. The orders control asks for
                // special orders through LoadSpecialOrder and gets the result through
                // SpecialOrderLoaded.
                ordersControl.SpecialOrderLoader = this;
                ordersControl.TaxID = Settings.Default.TaxID;
                ordersControl.IsPrintUnbinded = Settings.Default.IsPrintUnbinded;
                // The log list shows the application-wide LogEntries collection directly. Handlers
                // that may run off the UI thread therefore add entries through the Dispatcher.
                customLogViewerListBox.ItemsSource = (App.Current as App).LogEntries;
                callDeliveryControl.DataProvider = new CallDeliveryControlDataProvider();
                callDeliveryControl.DataProvider.DisplayClientCount = Settings.Default.DisplayClientCount;

                Binding callDeliveryBinding = new Binding
                {
                    Path = new PropertyPath("FilteredCallsDeliveries"),
                    Source = callDeliveryControl.DataProvider,
                    Mode = BindingMode.TwoWay
                };
                callDeliveryControl.SetBinding(DataContextProperty, callDeliveryBinding);

                // First load of call deliveries, using the control's current filter conditions.
                callDeliveryControl.DataProvider.GetRange<CallDelivery>(callDeliveryControl.CurrentConditions, null);

                callDeliveryControl.SetBinding(OrdersControl.IsCentralProperty, isCentral);
                callDeliveryControl.SetBinding(OrdersControl.BranchListProperty, branchList);
                callDeliveryControl.Updated += new Action(callDeliveryControl_Updated);
                callDeliveryControl.CheckSyncDMRunning = Settings.Default.CheckSyncDM;

                wayBillControl.ChromePrinting = Settings.Default.ChromePrinting;
                wayBillControl.DataProvider = new WayBillControlDataProvider();
                wayBillControl.DataProvider.DisplayClientCount = Settings.Default.DisplayClientCount;
                Binding wayBillBinding = new Binding
                {
                    Path = new PropertyPath("FilteredWayBills"),
                    Source = wayBillControl.DataProvider,
                    Mode = BindingMode.TwoWay
                };
                wayBillControl.SetBinding(DataContextProperty, wayBillBinding);
                Binding enableSounds = new Binding
                {
                    Path = new PropertyPath("EnableSounds"),
                    Source = Settings.Default,
                    Mode = BindingMode.OneWay
                };
                wayBillControl.SetBinding(WayBillControl.EnableSoundsProperty, enableSounds);
                // The first way-bill load covers today only, for the selected branch only.
                // StartDate is today at 00:00:00 and EndDate is today at 23:59:59, built by adding
                // 23 hours, 59 minutes and 59 seconds to midnight.
                wayBillControl.DataProvider.GetRange<WayBill>(new CommonFilterConditions
                {
                    StartDate = DateTime.Now.Date,
                    EndDate = DateTime.Now.Date.AddHours(23.0).AddMinutes(59.0).AddSeconds(59.0),
                    CurrentBranchID = Settings.Default.SelectedBranch,
                    AllBranches = false
                }, null);
                wayBillControl.WayBillChanged += new WayBillChangedDelegate(wayBillControl_WayBillChanged);
                wayBillControl.SecuredAction += new SecuredActionDelegate(wayBillControl_SecuredAction);
                wayBillControl.SetBinding(OrdersControl.IsCentralProperty, isCentral);
                wayBillControl.SetBinding(OrdersControl.BranchListProperty, branchList);
                Loaded += new RoutedEventHandler(MainWindow_Loaded);
                UpdatePrinterSetupProperty();
                // On each tick the clients view is refreshed and a log entry records whether
                // ClientLoader was already loading (a warning saying skipped) or not (a report
                // saying started). ClientLoader.LoadClients is then called in both cases. The work
                // is queued on the Dispatcher because it touches a control and LogEntries.
                clientSynchroTimer = new System.Threading.Timer(
                    o =>
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            clientsControl.Refresh();
                            ((App)(App.Current)).LogEntries.Add(new CustomLogEntry
                            {
                                Date = DateTime.Now,
                                EntryType = ClientLoader.Loading ? LogEntryType.Warning : LogEntryType.Report,
                                MessageBrief = "Client synchronization " + (ClientLoader.Loading ? "skipped" : "started")
                            });
                            ClientLoader.LoadClients();
                        }));
                    });
            }
            catch(Exception exc)
            {
                // A startup failure is only reported. The title, the LogUpdate check and the later
                // assignments still run.
                MessageBox.Show("Main window startup: " + exc.ToString() + (exc.InnerException != null ? exc.InnerException.ToString() : ""));
            }
            try
            {
                // ApplicationDeployment.CurrentDeployment throws when the program is not
                // network-deployed. The catch then falls back to the App's own Version text.
                Title = Title + " " + ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }
            catch
            {
                Title = Title + " " + ((App)App.Current).Version;
            }
            try
            {
                // LogUpdate is truncated only when both connection tests have passed,
                // CurrentBranchID is 99 and exactly one branch is listed. Any failure is ignored
                // so startup goes on.
                if (Settings.Default.IsMainConnectionTestSucceed && Settings.Default.IsOMConnectionTestSucceed
                    && Settings.Default.CurrentBranchID == 99 && Settings.Default.BranchList.Count == 1)
                {
                    using (DeliveryMasterModelContainer ctx = ModelContainerManager.GetContainer())
                    {
                        ctx.ExecuteStoreCommand("TRUNCATE TABLE LogUpdate");
                    }
                }
            }
            catch
            {
            }
            // These are assigned outside the wiring block, so ordersControl gets them even if the
            // wiring failed part-way. The Settings menu assigns them again after the dialog.
            ordersControl.HasBrivevio = Settings.Default.HasBrivevio;
            ordersControl.BrivevioProxy = Settings.Default.BrivevioProxy;
            ordersControl.BrivevioLogin = Settings.Default.BrivevioLogin;
            ordersControl.BrivevioPassword = Settings.Default.BrivevioPassword;
        }

        /// <summary>
        /// Asks the data provider of the OrdersControl that raised the event to break the binding
        /// of e.SrcOrder.
        /// </summary>
        void ordersControl_OnBreakBinding(object sender, BreakBindingEventArgs e)
        {
            ((OrderControlDataProvider)(sender as OrdersControl).DataProvider).BreakBinding(e.SrcOrder);
        }

        /// <summary>
        /// Counts the couriers whose Availability is true. On the UI thread it shows the count and
        /// clears ConnectionFailed. It then starts the order loader if the loader is not running,
        /// the OM test has passed and at least one client exists. Any exception, including a lost
        /// database connection, is swallowed, so the shown count and ConnectionFailed keep their
        /// previous values.
        /// </summary>
        private void CheckAvailCouriersAdLoading()
        {
            try
            {
                int messengerCount = ModelContainerHelper.Instance.ModelContainer.Couriers.Where(c => c.Availability == true).Count();
                // The count is taken before queuing, and BeginInvoke lets this method run on any
                // thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {

                    messengerCountTextBlock.Text = messengerCount.ToString();
                    ConnectionFailed = false;
                }));
                if (!backgroundOrderLoader.IsStarted && Settings.Default.IsOMConnectionTestSucceed &&
                    ModelContainerHelper.Instance.ModelContainer.Clients.Count() > 0)
                {
                    TryStartOrderLoading();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// A courier addition re-runs the availability count and the order-loader check.
        /// </summary>
        void couriersControl_Added()
        {
            CheckAvailCouriersAdLoading();
        }

        /// <summary>
        /// A call-delivery update re-runs the same count and loader check as a courier addition.
        /// </summary>
        void callDeliveryControl_Updated()
        {
            CheckAvailCouriersAdLoading();
        }

        /// <summary>
        /// Shows the security prompt modally, centred on this window, and stores the result in
        /// e.ActionPassed. A non-empty e.CheckPassword replaces the prompt's CheckPassword;
        /// otherwise the prompt keeps its own. ShowDialog returns bool?, so false or null both
        /// count as not passed.
        /// </summary>
        private void CallSecuredActionDialog(SecuredActionEventArgs e)
        {
            Window dlg = new SecurityPromptWindow();
            if (!String.IsNullOrEmpty(e.CheckPassword))
            {
                ((SecurityPromptWindow)dlg).CheckPassword = e.CheckPassword;
            }
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            e.ActionPassed = dlg.ShowDialog() == true;
        }

        /// <summary>
        /// Way-bill and order controls share the same prompt logic.
        /// </summary>
        void wayBillControl_SecuredAction(object sender, SecuredActionEventArgs e)
        {
            CallSecuredActionDialog(e);
        }

        void ordersControl_SecuredAction(object sender, SecuredActionEventArgs e)
        {
            CallSecuredActionDialog(e);
        }

        /// <summary>
        /// Chooses the tracking statement. Add and Update both write a REPLACE row; Delete removes
        /// the row.
        /// </summary>
        enum CallDeliveryAction { Add, Delete, Update };

        /// <summary>
        /// Copies one call delivery into the remote TblTracking table when tracking is enabled. The
        /// remote key is the selected branch followed by the local ID padded to at least six
        /// digits, so branch 3 with ID 42 gives 3000042. A combined value above int.MaxValue makes
        /// int.Parse throw before the loop starts. Nothing is written when the delivery is not
        /// found or has no order (OrderID null or 0).
        /// </summary>
        private void callDelievryAction(int id, CallDeliveryAction action)
        {
            if (Settings.Default.EnableTracking)
            {
                int remoteID = int.Parse(Settings.Default.SelectedBranch + String.Format("{0:D6}", id));
                // Try 3 times
                for (int ct = 0; ct < 3; ct++)
                {

                    // Only exceptions that reach the outer catch, from creating the context or
                    // reading the delivery, lead to another of the three attempts. The break after
                    // this try ends the loop after the first attempt that gets through it.
                    try
                    {
                        using (DeliveryMasterModelContainer ctx = ModelContainerManager.GetContainer())
                        {
                            CallDelivery cd = ctx.CallDeliveries.Where(cdd => cdd.ID == id).FirstOrDefault();
                            // If the delivery exists but the OM test has not passed, a warning is
                            // logged instead. If the delivery is missing, the attempt ends without
                            // a log entry.
                            if (cd != null && Settings.Default.IsOMConnectionTestSucceed)
                            {
                                try
                                {
                                    MySqlConnection conn = new MySqlConnection();
                                    // The statements run inside the StateChange handler, which
                                    // fires when Open below moves the connection to Open. Open is
                                    // called inside the using block, so ctx is still alive while
                                    // the handler reads cd and cd.Order. Errors from Open or the
                                    // handler reach the inner catch and are logged without another
                                    // attempt.
                                    conn.StateChange += new System.Data.StateChangeEventHandler((o, ce) =>
                                    {
                                        // Close inside the handler raises StateChange again with
                                        // Closed, and this check ignores that.
                                        if (ce.CurrentState == System.Data.ConnectionState.Open)
                                        {
                                            if (!(cd.OrderID == null || cd.OrderID == 0))
                                            {
                                                if (action == CallDeliveryAction.Add || action == CallDeliveryAction.Update)
                                                {

                                                    // REPLACE first deletes any existing row that has
                                                    // the same primary or unique key as the new row,
                                                    // then inserts it. If DeliveryID is such a key, Add
                                                    // and Update both leave one row, with Received set
                                                    // to the server's NOW().
                                                    MySqlCommand cmd = new MySqlCommand("REPLACE INTO TblTracking (DeliveryID, Received, OrderID, Quantity) VALUES(@did, NOW(), @oid, @qty)", conn);
                                                    cmd.Parameters.AddWithValue("@did", remoteID);
                                                    cmd.Parameters.AddWithValue("@oid", cd.Order.ID);
                                                    // If Quantity holds a fractional value,
                                                    // Convert.ToInt32 rounds to the nearest integer,
                                                    // with halves to even, so 2.5 becomes 2.
                                                    cmd.Parameters.AddWithValue("@qty", Convert.ToInt32(cd.Quantity));
                                                    cmd.ExecuteNonQuery();
                                                }
                                                else if (action == CallDeliveryAction.Delete)
                                                {
                                                    // Only tracking rows not yet tied to a way bill are
                                                    // deleted. Once WayBillID is set, the row stays.
                                                    MySqlCommand cmd = new MySqlCommand("DELETE FROM TblTracking WHERE DeliveryID=@did AND WayBillID IS NULL", conn);
                                                    cmd.Parameters.AddWithValue("@did", remoteID);
                                                    cmd.ExecuteNonQuery();
                                                }
                                            }
                                            conn.Close();
                                        }
                                    });
                                    // The connection string is set after the handler is attached,
                                    // so the handler is already in place when Open raises
                                    // StateChange.
                                    conn.ConnectionString = Settings.Default.OMConnectionStringProper;
                                    conn.Open();
                                }
                                catch (Exception exc)
                                {
                                    ((App)App.Current).LogEntries.Add(new CustomLogEntry() { Exception = exc });
                                }
                            }
                            else if (!Settings.Default.IsOMConnectionTestSucceed)
                            {
                                ((App)App.Current).LogEntries.Add(new CustomLogEntry()
                                {
                                    EntryType = LogEntryType.Warning,
                                    MessageBrief = "Tracking system is disconnected. You should setup and test OM Connection"
                                });
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        ((App)App.Current).LogEntries.Add(new CustomLogEntry() { Exception = exc });
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Passes the new call delivery's ID to the tracking copy as an Add.
        /// </summary>
        void ordersControl_CallDeliveryAdded(object sender, CallDeliveryEventArgs e)
        {
            callDelievryAction(e.CallDeliveryID, CallDeliveryAction.Add);
        }

        void ordersControl_CallDeliveryDeleted(object sender, CallDeliveryEventArgs e)
        {
            callDelievryAction(e.CallDeliveryID, CallDeliveryAction.Delete);
        }

        /// <summary>
        /// Copies a changed way bill into TblWayBills and updates TblTracking for each of its call
        /// deliveries that has an order. It uses the same three-attempt loop and StateChange
        /// pattern as callDelievryAction. The courier row is written only when the way bill has a
        /// CourierID.
        /// </summary>
        void wayBillControl_WayBillChanged(object sender, WayBillChangedEventArgs e)
        {
            if (Settings.Default.EnableTracking)
            {
                // Do 3 times
                for (int ct = 0; ct < 3; ct++)
                {
                    try
                    {
                        using (DeliveryMasterModelContainer ctx = ModelContainerManager.GetContainer())
                        {
                            WayBill wb = ctx.WayBills.Where(w => w.ID == e.WayBillID).FirstOrDefault();
                            if (wb != null && Settings.Default.IsOMConnectionTestSucceed)
                            {
                                try
                                {
                                    MySqlConnection conn = new MySqlConnection();
                                    conn.StateChange += new System.Data.StateChangeEventHandler((o, ce) =>
                                    {
                                        if (ce.CurrentState == System.Data.ConnectionState.Open)
                                        {
                                            if (wb.CourierID != null)
                                            {
                                                // Courier name, login and password come from the
                                                // related Courier entity. Login and password are the
                                                // values set by UpdateCourierPasswords.
                                                MySqlCommand cmd = new MySqlCommand(
                                                    "REPLACE INTO TblWayBills (WayBillID, CourierID, CourierName, CourierLogin, CourierPassword) VALUES(@wayBillID, @courierID, @courierName, @courierLogin, @courierPassword)", conn);
                                                cmd.Parameters.AddWithValue("@wayBillID", wb.UniqueID);
                                                cmd.Parameters.AddWithValue("@courierID", wb.CourierID);
                                                cmd.Parameters.AddWithValue("@courierName", wb.Courier.CourierName);
                                                cmd.Parameters.AddWithValue("@courierLogin", wb.Courier.Login);
                                                cmd.Parameters.AddWithValue("@courierPassword", wb.Courier.Passwd);
                                                cmd.ExecuteNonQuery();
                                            }
                                            foreach (CallDelivery cd in wb.CallDeliveries)
                                            {
                                                if (cd.OrderID != null && cd.OrderID != 0)
                                                {
                                                    // A delivery with a SrcUniqueID keeps it as the
                                                    // remote key. Otherwise the key is built as in
                                                    // callDelievryAction: the branch followed by the ID
                                                    // padded to six digits.
                                                    int remoteID = cd.SrcUniqueID != null ? cd.SrcUniqueID.Value :
                                                        int.Parse(Settings.Default.SelectedBranch + String.Format("{0:D6}", cd.ID));

                                                    int res = 0;
                                                    // A complete way bill stamps Delivered and an open
                                                    // one stamps Included. Each UPDATE matches only
                                                    // while that stamp is NULL, so the first stamp is
                                                    // kept and a repeat affects zero rows.
                                                    if (wb.Complete)
                                                    {

                                                        MySqlCommand cmd = new MySqlCommand(
                                                            "UPDATE TblTracking SET OrderID=@oid, DeliveryAddress=@dadr, Delivered=NOW(), CourierName=@courier, WayBillID=@wayBillID WHERE DeliveryID=@did AND Delivered IS NULL", conn);
                                                        cmd.Parameters.AddWithValue("@did", remoteID);
                                                        cmd.Parameters.AddWithValue("@dadr", cd.Receiver + " " + cd.Address);
                                                        cmd.Parameters.AddWithValue("@courier", cd.WayBill.CourierName);
                                                        cmd.Parameters.AddWithValue("@wayBillID", wb.UniqueID);
                                                        cmd.Parameters.AddWithValue("@oid", cd.OrderID);
                                                        res = cmd.ExecuteNonQuery();
                                                    }
                                                    else
                                                    {
                                                        MySqlCommand cmd = new MySqlCommand(
                                                            "UPDATE TblTracking SET OrderID=@oid, DeliveryAddress=@dadr, Included=NOW(), CourierName=@courier, WayBillID=@wayBillID WHERE DeliveryID=@did AND Included IS NULL", conn);
                                                        cmd.Parameters.AddWithValue("@did", remoteID);
                                                        cmd.Parameters.AddWithValue("@dadr", cd.Receiver + " " + cd.Address);
                                                        cmd.Parameters.AddWithValue("@courier", cd.WayBill.Courier.CourierName);
                                                        cmd.Parameters.AddWithValue("@wayBillID", wb.UniqueID);
                                                        cmd.Parameters.AddWithValue("@oid", cd.OrderID);
                                                        res = cmd.ExecuteNonQuery();
                                                    }
                                                    // Zero affected rows means the row was already
                                                    // stamped or no row has this DeliveryID. The
                                                    // WayBillID is still written, so an already-stamped
                                                    // row gets the current way bill.
                                                    if (res == 0)
                                                    {
                                                        MySqlCommand cmd = new MySqlCommand(
                                                            "UPDATE TblTracking SET WayBillID=@wayBillID WHERE DeliveryID=@did", conn);
                                                        cmd.Parameters.AddWithValue("@did", remoteID);
                                                        cmd.Parameters.AddWithValue("@wayBillID", wb.UniqueID);
                                                        res = cmd.ExecuteNonQuery();
                                                    }
                                                    // Received is overwritten with the local CallTime
                                                    // for every delivery. A failure here is ignored so
                                                    // the remaining deliveries are still processed.
                                                    try
                                                    {
                                                        MySqlCommand cmd = new MySqlCommand(
                                                            "UPDATE TblTracking SET Received=@rcv WHERE DeliveryID=@did", conn);
                                                        cmd.Parameters.AddWithValue("@did", remoteID);
                                                        cmd.Parameters.AddWithValue("@rcv", cd.CallTime);
                                                        cmd.ExecuteNonQuery();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                            // Closing inside the handler ends the connection after
                                            // all deliveries. The Closed state change it raises is
                                            // ignored by the Open check.
                                            conn.Close();
                                        }
                                    });
                                    conn.ConnectionString = Settings.Default.OMConnectionStringProper;
                                    conn.Open();
                                }
                                catch (Exception exc)
                                {
                                    ((App)App.Current).LogEntries.Add(new CustomLogEntry() { Exception = exc });
                                }
                            }
                            else if (!Settings.Default.IsOMConnectionTestSucceed)
                            {
                                ((App)App.Current).LogEntries.Add(new CustomLogEntry()
                                {
                                    EntryType = LogEntryType.Warning,
                                    MessageBrief = "Tracking system is disconnected. You should setup and test OM Connection"
                                });
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        ((App)App.Current).LogEntries.Add(new CustomLogEntry() { Exception = exc });
                        continue;
                    }
                    break; // Termiante the cycle anyway
                }
            }
        }

        /// <summary>
        /// Copies printing, tracking and URL settings into the orders and way-bill controls, at
        /// startup and after the settings dialog. ClientURL and SecurityToken are derived only when
        /// the OM connection test has passed; otherwise they keep their previous values.
        /// </summary>
        private void UpdatePrinterSetupProperty()
        {
            ordersControl.DontAskPasswordAtManualOrder = Settings.Default.DontAskPasswordAtManualOrder;
            ordersControl.ShowPrinterSetup = Settings.Default.ShowPrinterSetup;
            ordersControl.DisplayQuanity = Settings.Default.PrintQuantityValue;
            ordersControl.CreateQrCode = Settings.Default.CreateQrCode;
            wayBillControl.ShowPrinterSetup = Settings.Default.ShowPrinterSetup;
            wayBillControl.AddName = Settings.Default.AddName;
            wayBillControl.AddSignature = Settings.Default.AddSignature;
            wayBillControl.UseAdvancedZebraPrinting = ordersControl.UseAdvancedZebraPrinting = Settings.Default.AdvancedZebraPrinting;
            wayBillControl.TrackingEnabled = Settings.Default.EnableTracking;
            ordersControl.ChromePrinting = Settings.Default.ChromePrinting;
            wayBillControl.ChromePrinting = Settings.Default.ChromePrinting;
            if (Settings.Default.IsOMConnectionTestSucceed)
            {
                // The host comes from the OM database name with the _new and _cm parts removed.
                // Two names map to fixed hosts, one name is first renamed, and any other name
                // becomes the host prefix. For example, a database named shop_new gives shop
                // followed by the shared domain.
                MySqlConnectionStringBuilder sb = new MySqlConnectionStringBuilder(Settings.Default.OMConnectionStringProper);
                string uri = sb.Database;
                uri = uri.Replace("_new", "").Replace("_cm", "");
                if (uri == "cylelia")
                {
                    uri = "site1";
                }
                if (uri == "copier")
                {
                    ordersControl.ClientURL = "test2.orders.example";
                }
                else if (uri == "renvato")
                {
                    ordersControl.ClientURL = "site2.orders.example";
                }
                else
                {
                    ordersControl.ClientURL = uri + ".orders.example";
                }
                wayBillControl.ClientURL = ordersControl.ClientURL;
                // Both controls get the same token, computed by PhpMD5Converter.MD5 from the
                // password in the OM connection string.
                wayBillControl.SecurityToken = ordersControl.SecurityToken = PhpMD5Converter.MD5(sb.Password);
            }
        }

        /// <summary>
        /// Asks for the service password before a client edit. A false result marks the event
        /// handled, which is how a refusal is passed back. A null result does not equal false and
        /// leaves Handled unset.
        /// </summary>
        void clientsControl_PromptSecurityPassword(object sender, RoutedEventArgs e)
        {
            Window w = new SecurityPromptWindow
            {
                CheckPassword = Settings.Default.ServicePassword,
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            if (w.ShowDialog() == false)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Builds and disposes a context from ModelContainerHelper's connection string only to see
        /// whether that succeeds. On failure, ConnectionFailed is set and the exception is logged
        /// on the UI thread.
        /// </summary>
        private void UpdateStatusCounts()
        {
            try
            {
                using (DeliveryMasterModelContainer ctx = new DeliveryMasterModelContainer(ModelContainerHelper.Connection.ConnectionString))
                {
                }
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ConnectionFailed = true;

                    ((App)App.Current).LogEntries.Add(new CustomLogEntry() { Exception = ex });
                }));
            }
        }

        /// <summary>
        /// Reloads the orders view on the UI thread each time the loader reports new orders.
        /// </summary>
        void backgroundOrderLoader_NewOrdersReceived(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ordersControl.Refresh(true);
            }));
        }

        /// <summary>
        /// Logs loader exceptions as errors. An ExceptionObject that is not an Exception is logged
        /// with a null Exception.
        /// </summary>
        void backgroundOrderLoader_ExceptionOccured(object sender, UnhandledExceptionEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ((App)App.Current).LogEntries.Add(new CustomLogEntry()
                {
                    Exception = e.ExceptionObject as Exception,
                    EntryType = LogEntryType.Error
                });
            }));
        }

        /// <summary>
        /// Start is called only when the loader is not already running. A false result from Start
        /// shows a message that points the user to the connection string in Program Settings.
        /// </summary>
        private void TryStartOrderLoading()
        {
            if (!backgroundOrderLoader.IsStarted && !backgroundOrderLoader.Start())
            {
                MessageBox.Show("In order to enable OM order downloading check your connection string using Program Settings window.");
            }
        }

        /// <summary>
        /// Runs when the window has loaded. It publishes IsCentralBranch to CallDelivery, logs the
        /// load, and starts order loading when clients exist and the OM test has passed. It starts
        /// client synchronisation with a period of SynchronizeInterval seconds; for example, 60
        /// gives 60000 ms, with the first tick at once. It also shows the change log unless
        /// DontShowChangesWindow is set.
        /// </summary>
        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            CallDelivery.IsCentralBranch = Settings.Default.IsCentralBranch;
            ((App)App.Current).LogEntries.Add(new CustomLogEntry()
            {
                MessageBrief = "Main window loaded!",
                MessageFull = "Loading date: " + DateTime.Now.ToString("d"),
                EntryType = LogEntryType.Report
            });
            if (ModelContainerHelper.Instance.ModelContainer.Clients.Count() > 0 && Settings.Default.IsOMConnectionTestSucceed)
            {
                TryStartOrderLoading();
            }
            if (Settings.Default.AutoSynchronizeClients && Settings.Default.IsCMInstalled)
            {
                clientSynchroTimer.Change(0, Settings.Default.SynchronizeInterval * 1000);
            }
            if (!Settings.Default.DontShowChangesWindow)
            {
                // Shown modelessly and topmost, so the main window stays usable behind it.
                new ChangeLogWindow
                {
                    ShowCheckBox = true,
                    Owner = this,
                    Topmost = true
                }.Show();
            }
        }

        /// <summary>
        /// All three controls share one branch value. This runs at startup and after the settings
        /// dialog.
        /// </summary>
        private void UpdateBranchID()
        {
            callDeliveryControl.BranchID = wayBillControl.BranchID = ordersControl.BranchID = Settings.Default.SelectedBranch;
        }

        /// <summary>
        /// Menu items are told apart by their Tag text.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            switch ((sender as MenuItem).Tag.ToString())
            {
                case "Settings":
                    // A fixed password prompt guards the settings. Cancelling it leaves everything
                    // running unchanged.
                    Window w = new SecurityPromptWindow
                    {
                        CheckPassword = "<SETTINGS_PASSWORD>",
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    if (w.ShowDialog() == false)
                    {
                        break;
                    }
                    // Before the dialog, order downloading, client synchronisation and the loading
                    // check are all stopped, so none of them runs while settings are edited.
                    // Errors while finishing the loader are logged as warnings and do not stop the
                    // dialog.
                    if (backgroundOrderLoader.IsStarted)
                    {
                        try
                        {
                            backgroundOrderLoader.Finish();
                        }
                        catch (Exception exc)
                        {
                            ((App)App.Current).LogEntries.Add(new CustomLogEntry() { EntryType = LogEntryType.Warning, MessageBrief = exc.Message, MessageFull = exc.ToString() });
                        }
                    }
                    if (Settings.Default.AutoSynchronizeClients && Settings.Default.IsCMInstalled)
                    {
                        clientSynchroTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                    ((App)App.Current).TryUpdateLoadingState(false);
                    checkLoadingTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    w = new SettingsWindow() { Owner = this };

                    w.ShowDialog();

                    // Once the dialog closes, saved or cancelled, every setting-driven property is
                    // assigned again, so a cancel simply reapplies the current values.
                    clientsControl.IsClientEditingEnabled = !Settings.Default.IsCMInstalled;
                    clientsControl.UpdateVisuals();
                    clientsControl.DataProvider.DisplayClientCount = Settings.Default.DisplayClientCount;
                    wayBillControl.DataProvider.DisplayClientCount = Settings.Default.DisplayClientCount;
                    ordersControl.DataProvider.DisplayClientCount = Settings.Default.DisplayClientCount;
                    ordersControl.TaxID = Settings.Default.TaxID;
                    ordersControl.ScanPath = Settings.Default.ScanPath;
                    ordersControl.CompanyName = Settings.Default.CompanyName;
                    ordersControl.Range = Settings.Default.Range;
                    clientsControl.Range = Settings.Default.Range;
                    ordersControl.IsAltCentral = Settings.Default.IsAltCentral;
                    ordersControl.IsAltBlockedUsers = Settings.Default.IsAltBlockedUsers;
                    ordersControl.NeedSinging = Settings.Default.NeedSigning;
                    ordersControl.NeedSigningAlways = Settings.Default.NeedSigningAlways;
                    callDeliveryControl.DataProvider.DisplayClientCount = Settings.Default.DisplayClientCount;
                    callDeliveryControl.CheckSyncDMRunning = Settings.Default.CheckSyncDM;
                    ordersControl.HasBrivevio = Settings.Default.HasBrivevio;
                    ordersControl.BrivevioProxy = Settings.Default.BrivevioProxy;
                    ordersControl.BrivevioLogin = Settings.Default.BrivevioLogin;
                    ordersControl.BrivevioPassword = Settings.Default.BrivevioPassword;
                    clientsControl.Refresh();
                    CallDelivery.IsCentralBranch = Settings.Default.IsCentralBranch;
                    ordersControl.IsPrintUnbinded = Settings.Default.IsPrintUnbinded;
                    ((CourierControlDataProvider)couriersControl.DataProvider).ShowArchived = !Settings.Default.DontShowArchivedCouriers;
                    couriersControl.Refresh();
                    // The loader restarts only under the same conditions used at load.
                    if (Settings.Default.IsOMConnectionTestSucceed && ModelContainerHelper.Instance.ModelContainer.Clients.Count() > 0)
                    {
                        TryStartOrderLoading();
                    }
                    else if (backgroundOrderLoader.IsStarted)
                    {
                        backgroundOrderLoader.Finish();
                    }
                    // Branch, printer and URL settings and courier logins are refreshed before the
                    // timers restart, so their callbacks see the new values.
                    UpdateBranchID();
                    UpdatePrinterSetupProperty();
                    UpdateCourierPasswords();
                    if (Settings.Default.AutoSynchronizeClients && Settings.Default.IsCMInstalled)
                    {
                        clientSynchroTimer.Change(0, Settings.Default.SynchronizeInterval * 1000);
                    }
                    ((App)App.Current).TryUpdateLoadingState(true);
                    // The loading state and the 10-second check resume last, in the same order as
                    // at startup.
                    checkLoadingTimer.Change(0, 10000);
                    break;
                case "UsersGuide":
                    return;
                case "ChangeLog":
                    new ChangeLogWindow
                    {
                        ShowCheckBox = false,
                        Owner = this
                    }.ShowDialog();
                    break;
                case "About":
                    MessageBox.Show("DeliveryMaster 3.0\nCopyright Northwind Systems Ltd. 2011. All Rights Reserved", "About", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                    break;
            }
        }

        /// <summary>
        /// Serialises the whole LogEntries collection to XML in memory and puts the text on the
        /// clipboard. Position is reset to 0 after writing; otherwise the reader would start at the
        /// end and copy nothing. Any failure, in serialising or in clipboard access, shows one
        /// error message.
        /// </summary>
        private void copyLogToClipboardMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                XmlSerializer s = new XmlSerializer(typeof(ObservableCollection<CustomLogEntry>));
                MemoryStream st = new MemoryStream();
                s.Serialize(st, (App.Current as App).LogEntries);
                st.Position = 0;
                Clipboard.SetText(new StreamReader(st).ReadToEnd());
                st.Close();
            }
            catch (Exception)
            {
                MessageBox.Show("An error has been occured while copy log data.");
            }
        }

        /// <summary>
        /// Closing the main window ends the whole application, including any open modeless
        /// change-log window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// F5 refreshes the selected tab's content when it implements IRefreshable. Content that is
        /// not a Control becomes null and is skipped, because IsInstanceOfType returns false for
        /// null.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                Control c = formTabControl.SelectedContent as Control;
                if (typeof(IRefreshable).IsInstanceOfType(c))
                {
                    ((IRefreshable)c).Refresh();
                }
            }
        }

        #region ICloseNotifcationTimerStopper implementation

        public void StopTimer() { }

        #endregion

        #region ISpecialOrderLoader implementation

        public event OnSpecialOrderLoaded SpecialOrderLoaded;

        /// <summary>
        /// On the UI thread, restores the normal cursor and raises SpecialOrderLoaded with the
        /// order ID. With no subscribers, only the cursor changes.
        /// </summary>
        public void NotifyLoadSpecialOrder(int orderID)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Cursor = Cursors.Arrow;
                if (SpecialOrderLoaded != null)
                {
                    SpecialOrderLoaded(this, new SpecialOrderLoadEventArgs { SpecialOrderID = orderID });
                }
            }));
        }

        /// <summary>
        /// Hands the request to the background loader, with this window as the ISpecialOrderLoader.
        /// </summary>
        public void LoadSpecialOrder(int orderID)
        {
            backgroundOrderLoader.LoadSpecialOrder(this, orderID);
        }

        #endregion

        /// <summary>
        /// SelectionChanged is a routed event, so it also bubbles up from lists inside the tabs.
        /// Comparing the removed item with waybillTabItem makes Accept run only when the way-bill
        /// tab is left.
        /// </summary>
        private void formTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems != null && e.RemovedItems.Count > 0 && e.RemovedItems[0] == waybillTabItem)
            {
                wayBillControl.Accept();
            }
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
