/*
 * Copies new orders from a remote MySQL order table into the local SQL Server database and, when
 * tracking is enabled, syncs delivery states between the two. The constructor builds a one-shot
 * timer whose callback does all the work. Start opens the MySQL connection, and that connection's
 * StateChange handler arms the timer. After that, each run reschedules itself 30 seconds later. A
 * run holds the static ModelContainerHelper.Locked flag and a GlobalSetting row named by
 * ORDER_LOADING_GLOBAL while it works, so overlapping runs in this process and loaders sharing the
 * database skip their turn. LoadSpecialOrder sets specialOrderID so the next run also fetches that
 * single order.
 */
using System;
using System.Collections;
using System.Data;
using System.Threading;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using DeliveryMaster.DataModel;
using DeliveryMaster.Tools;
using System.Linq;
using System.Collections.Generic;

namespace DeliveryMaster
{
    /// <summary>
    /// Owns one MySqlConnection and one Timer. All database work happens on thread-pool timer
    /// callbacks, and changes to the shared UI context are marshalled to the WPF dispatcher.
    /// </summary>
    class OrderLoader
    {
        /// <summary>
        /// Only Customer gets the extra lookup in FindClient, through bound orders and the
        /// configured ID range. Architect and Receiver both use the plain name lookup.
        /// </summary>
        private enum SearchClientType { Customer, Architect, Receiver };

        /// <summary>
        /// Set to lastOrderId in the two outer catch blocks of the timer callback, just before the
        /// error is reported.
        /// </summary>
        int exceptionOrder = 0;
        /// <summary>
        /// Raised with IsTerminating = false for errors that are caught and reported instead of
        /// rethrown.
        /// </summary>
        public event System.UnhandledExceptionEventHandler ExceptionOccured;
        /// <summary>
        /// Raised with null event args after a run in which at least one fetched row belonged to
        /// this branch, and only when no special order is pending.
        /// </summary>
        public event NewOrdersReceivedEventHandler NewOrdersReceived;
        /// <summary>
        /// Set true by the StateChange handler once the remote connection opens, and set false only
        /// by Finish.
        /// </summary>
        public bool IsStarted { get; private set; }
        /// <summary>
        /// Created without a due time, so it does not fire until StartTimer calls Change. Every
        /// Change uses period -1, which makes each firing one-shot.
        /// </summary>
        Timer loadOrderTimer;
        /// <summary>
        /// Created without a connection string. Start fills it in from settings before the first
        /// Open.
        /// </summary>
        MySqlConnection remoteConnection;

        /// <summary>
        /// Name of the GlobalSetting row that serves as a cross-process "loading in progress" flag.
        /// Its Modified time lets a flag older than 3 minutes be ignored.
        /// </summary>
        const String ORDER_LOADING_GLOBAL = "OrderLoadingGlobal";

        /// <summary>
        /// Ищет заказчика или проект в базе для заказа
        /// </summary>
        /// <param name="clientName">Имя клиента</param>
        /// <param name="modelContainer">Контекст БД</param>
        /// <param name="type">Тип клиента</param>
        /// <returns></returns>
        private Client FindClient(String clientName, DeliveryMasterModelContainer modelContainer, SearchClientType type)
        {
            // For a customer, the name is first matched against the Payment text of orders that
            // are already bound to a customer. This reuses the client chosen for an earlier order
            // with the same payer.
            if (type == SearchClientType.Customer)
            {
                Order order = modelContainer.Orders.Where(o => o.IsBindedToCustomer == true
                                                               && o.OrderData.Payment == clientName
                                                               && o.CustomerID != null).FirstOrDefault();
                if (order != null)
                    return order.Customer;

                // With these defaults startID is greater than endID, so the exclusion test on the
                // Clients query can never be true and no client is left out.
                Int32  startID = Int32.MaxValue; // для начала инциализируем максимальным простым числом
                Int32 endID = 0;  // а начальное инициализируем нулем. Как вы понимаете, скорее всего при этих показателях будет найден клиент с существующим идентификатором клиента, а не фейковым системным
                
                // For a Range of "100-200", the split gives ["100","200"], so start is 100 and end
                // is 200. A single value "150" gives start = end = 150, because the first and last
                // parts are the same element.
                if (!String.IsNullOrEmpty(Properties.Settings.Default.Range))
                {
                    // Если в конфигурации задано значение диапазонов ID клиентов, то инициализируем эти переменные.
                    // Теперь клиенты, номера которых входят в указанный в конфиге для данного подразделения диапазон, в выборку не попадают
                    String[] range = Properties.Settings.Default.Range.Split(new char[]{'-'}, StringSplitOptions.RemoveEmptyEntries);
                    startID = Convert.ToInt32(range[0].Trim());
                    endID = Convert.ToInt32(range[range.Length - 1].Trim());
                }
                // Returns the first visible client with an exactly equal name whose ClientNum is
                // outside [startID, endID]. It returns null if none matches.
                Client c = modelContainer.Clients.Where(c1 => c1.ClientName == clientName && !(c1.ClientNum >= startID && c1.ClientNum <= endID) && c1.IsVisible == true).FirstOrDefault();
                return c;
            }
            // Architect and Receiver lookups take the first visible client with an exactly equal
            // name, or null.
            return modelContainer.Clients.Where(c => c.ClientName == clientName && c.IsVisible == true).FirstOrDefault();
        }

        /// <summary>
        /// Same lookup run against the shared UI-thread context from ModelContainerHelper, instead
        /// of a context passed in by the caller.
        /// </summary>
        private int FindProjectID(String projectName)
        {
            return FindProjectID(projectName, ModelContainerHelper.Instance.ModelContainer);
        }

        /// <summary>
        /// Ищет проект для заказа
        /// </summary>
        /// <param name="projectName"></param>
        /// <param name="modelContainer"></param>
        /// <returns>ID проекта</returns>
        private int FindProjectID(String projectName, DeliveryMasterModelContainer modelContainer)
        {
            // IndexOf(...) == 0 accepts any project whose name begins with the given text. For
            // example, "Tower" matches "Tower B". The first such project is taken.
            Project project = modelContainer.Projects.Where(p => p.ProjectName.IndexOf(projectName) == 0).FirstOrDefault();

            if (project != null)
                return project.ID;

            // 0 means no project matched. It is written as the order's ProjectID as is.
            return 0;
        }

        // Инициализируем объект - cвойства заказа о клиенте
        private void InitOrderData(Order newOrder, DataRow r)
        {
            // Replaces the whole OrderData with values from the remote row. Text fields go through
            // EncodingPatcher.ConvertEncoding, but Email is copied raw and RequestType is
            // converted to an int, which throws if the column is DBNull.
            newOrder.OrderData = new OrderData()
            {
                Address = EncodingPatcher.ConvertEncoding(r["Address"]),
                Owner = EncodingPatcher.ConvertEncoding(r["Owner"]),
                Telephone = EncodingPatcher.ConvertEncoding(r["Telephone"]),
                Client = EncodingPatcher.ConvertEncoding(r["Client"]),
                Project = EncodingPatcher.ConvertEncoding(r["Project"]),
                Email = r["Email"].ToString(),
                Payment = EncodingPatcher.ConvertEncoding(r["Payment"]),
                PaymentAddr = EncodingPatcher.ConvertEncoding(r["PaymentAddr"]),
                PaymentPhone = EncodingPatcher.ConvertEncoding(r["PaymentPhone"]),
                RequestType = Convert.ToInt32(r["RequestType"])
            };
        }

        /// <summary>
        /// Wires the connection and the timer only. Nothing runs until Start opens the connection
        /// or LoadSpecialOrder arms the timer.
        /// </summary>
        public OrderLoader()
        {
            IsStarted = false;
            remoteConnection = new MySqlConnection();
            // Opening the connection anywhere, including the reopen inside the tracking code,
            // raises this event and so reschedules the timer for one second.
            remoteConnection.StateChange += new StateChangeEventHandler(remoteConnection_StateChange);

            // One load cycle. In order, it runs the optional tracking sync, fixes the ID to resume
            // from, fetches up to 50 remote rows, inserts orders, and adds their deliveries, then
            // it reschedules itself.
            loadOrderTimer = new Timer((o) =>
            {
                bool hasNewOrders = false;

                // If another run or UI code holds the lock, this run does nothing and only
                // reschedules itself at the end.
                if (!ModelContainerHelper.Locked) // если контекст базы данных не заблокирован
                {
                    ModelContainerHelper.Locked = true; // блокируем его

                    // A new short-lived context is used here instead of the shared one, so this
                    // background thread never touches entities owned by the UI context. It reuses
                    // the helper's connection string when one is set.
                    using (DeliveryMasterModelContainer modelContainer = new DeliveryMasterModelContainer(ModelContainerHelper.Connection != null ? ModelContainerHelper.Connection.ConnectionString : ModelContainerHelper.Instance.ModelContainer.Connection.ConnectionString))
                    {
                        // Another loader sharing this database is mid-run. The local lock is
                        // released and the timer is retried in 30 seconds. The return skips the
                        // rescheduling at the bottom.
                        if (GetIsLoadingGlobal(modelContainer))
                        {
                            ModelContainerHelper.Locked = false;
                            StartTimer(30 * 1000);
                            return;
                        }

                        // Cleared again at the bottom of the using block, and also on the early
                        // return after a reconnect.
                        SetIsLoadingGlobal(modelContainer, true);

                        // Holds the remote Id of the row being processed. It stays 0 until the
                        // first order row, so errors raised before that report order #0.
                        int lastOrderId = 0;

                        try
                        {
                            // Resume point: the largest local order ID below 10,000,000, or 0 when
                            // there is no such order. Larger IDs are left out of this maximum.
                            int maxOrderID = modelContainer.Orders.Any(o1 => o1.ID < 10000000) ? modelContainer.Orders.OrderByDescending(o1 => o1.ID).Where(o1 => o1.ID < 10000000).First().ID : 0;

                            // On first use, the starting point becomes the newest remote order
                            // sent at least two weeks ago. It is saved to settings so that later
                            // runs do not query it again.
                            if (Properties.Settings.Default.OrderStartDownloadId == 0)
                            {
                                try
                                {
                                    int orderId = Convert.ToInt32((new MySqlCommand("SELECT MAX(Id) FROM TblBlanks WHERE Sent<=DATE_ADD(NOW(), INTERVAL -2 WEEK)", remoteConnection)).ExecuteScalar());
                                    Properties.Settings.Default.OrderStartDownloadId = orderId;

                                    Properties.Settings.Default.Save();
                                }
                                catch (Exception ex)
                                {
                                    ExceptionOccured(this, new UnhandledExceptionEventArgs(new Exception("Exception while requesting start order ID from 0.\r\n" + ex.Message, ex.InnerException), false));
                                }
                            }

                            // For example, local max 500 and start setting 1000 give 999, so the
                            // Id > @maxOrderID filter begins at order 1000.
                            if (maxOrderID < Properties.Settings.Default.OrderStartDownloadId)
                            {
                                maxOrderID = Properties.Settings.Default.OrderStartDownloadId - 1;
                            }

                            // A closed connection is reopened instead of loading. A successful
                            // Open fires StateChange, which arms the timer for one second, so this
                            // run can just release both locks and return. A failed Start throws
                            // into the outer catch, which reports it, and the run then continues
                            // to the normal 30-second retry.
                            if (remoteConnection.State == ConnectionState.Closed)
                            {
                                if (!Start())
                                {
                                    throw new Exception("Unable to perform MySQL connection");
                                }

                                SetIsLoadingGlobal(modelContainer, false);
                                ModelContainerHelper.Locked = false;

                                return;
                            }

                            // The command text is set later. The tracking loop swaps in its own
                            // SelectCommand, so the later queries run on whichever command is
                            // current.
                            MySqlDataAdapter da = new MySqlDataAdapter("", remoteConnection);

                            if (Properties.Settings.Default.EnableTracking)
                            {
                                try
                                {
                                    DateTime now = DateTime.Now;
                                    // Only waybills that are not complete and were created in the
                                    // last three days, or have no creation date, are polled.
                                    DateTime checkDate = now.AddDays(-3); // Отсканируем на 3 дня в прошлое
                                    List<WayBill> waybills = modelContainer.WayBills.Where(w => w.Complete == false && (w.CreateDate == null || w.CreateDate >= checkDate)).ToList();
                                    foreach (WayBill waybill in waybills)
                                    {
                                        // Returns one row for each delivery of this waybill that
                                        // the remote tracking table marks as delivered.
                                        MySqlCommand cmd1 = new MySqlCommand("SELECT * FROM TblWayBills INNER JOIN TblTracking WHERE TblWayBills.WayBillID=@wayBillID AND TblWayBills.WayBillID=TblTracking.WayBillID AND TblTracking.Delivered IS NOT NULL", remoteConnection);
                                        cmd1.Parameters.AddWithValue("@wayBillID", waybill.UniqueID);
                                        da.SelectCommand = cmd1;
                                        DataSet results = new DataSet();
                                        da.Fill(results);

                                        foreach (DataRow r in results.Tables[0].Rows)
                                        {
                                            int deliveryId = Convert.ToInt32(r["DeliveryID"]);
                                            DateTime deliveryTime = Convert.ToDateTime(r["Delivered"]);
                                            String receiver = "";
                                            if (DBNull.Value != r["Receiver"])
                                            {
                                                receiver = Convert.ToString(r["Receiver"]);
                                            }

                                            CallDelivery deliv = waybill.CallDeliveries.Where(cd => cd.UniqueID == deliveryId).FirstOrDefault();
                                            if (deliv != null)
                                            {
                                                // A delivery that already has a BackTime keeps its
                                                // stored receive time and state. Only the receiver
                                                // name can still change below.
                                                if (deliv.BackTime == null)
                                                {
                                                    deliv.ReceiveTime = deliveryTime;
                                                    deliv.State = true;
                                                }

                                                // A different, non-empty name reported by the remote
                                                // side is stored in AnyName. The original Receiver
                                                // stays as it is.
                                                if (!String.IsNullOrEmpty(receiver) && deliv.Receiver != receiver)
                                                {
                                                    deliv.AnyName = receiver;
                                                }
                                            }
                                        }

                                        // For example, 3 local deliveries and 3 delivered rows
                                        // close the waybill, and every delivery gets the same
                                        // BackTime. With 2 of 3 delivered, it stays open and is
                                        // polled again on the next run.
                                        if (results.Tables[0].Rows.Count == waybill.CallDeliveries.Count)
                                        {
                                            waybill.Complete = true;
                                            DateTime backTime = DateTime.Now;
                                            foreach (CallDelivery call in waybill.CallDeliveries)
                                            {
                                                call.BackTime = backTime;
                                            }
                                        }
                                    }

                                    // One save for all waybills. If an exception occurs first,
                                    // none of this pass's changes are saved here, and the error is
                                    // reported with lastOrderId still 0.
                                    modelContainer.SaveChanges();
                                }
                                catch (Exception ex)
                                {
                                    ExceptionOccured(this, new UnhandledExceptionEventArgs(new Exception("Error checking waybill state within tracking system. Order #" + lastOrderId + ".\r\n" + ex.Message), false));
                                }
                            }

                            // The remote maximum Id is compared with the local resume point. This
                            // catches the case where the local database holds higher IDs than the
                            // remote table.
                            da.SelectCommand.CommandText = "SELECT MAX(Id) FROM TblBlanks";
                            object result = da.SelectCommand.ExecuteScalar();
                            if (result != null)
                            {
                                Int32 tmpMaxOrderId = Convert.ToInt32(result);
                                // For example, local resume 5000, remote max 4000 and start
                                // setting 1000 give the highest local ID that is at most 4000,
                                // such as 3990, so loading continues from there.
                                if (tmpMaxOrderId < maxOrderID)
                                {
                                    if (Properties.Settings.Default.OrderStartDownloadId < tmpMaxOrderId)
                                    {
                                        var lastLocalOrderId = 0;

                                        try
                                        {
                                            // Max over an empty set throws. The empty catch then
                                            // leaves 0, and the finally falls back to the start
                                            // setting.
                                            lastLocalOrderId = modelContainer.Orders.Where(ord => ord.ID <= tmpMaxOrderId).Max(ord => ord.ID);
                                        }
                                        catch
                                        { }
                                        finally
                                        {
                                            maxOrderID = lastLocalOrderId < Properties.Settings.Default.OrderStartDownloadId ? Properties.Settings.Default.OrderStartDownloadId : lastLocalOrderId;
                                        }
                                    }
                                    else
                                    {
                                        // If the start setting is at or above the remote maximum,
                                        // resuming from the remote maximum means the Id filter
                                        // returns only orders added after this point.
                                        maxOrderID = tmpMaxOrderId;
                                    }
                                }
                            }

                            // When a special order is pending, the query also returns that single
                            // row regardless of the resume point.
                            String postCallOrders = specialOrderID != 0 ? " OR TblBlanks.Id=@specialOrderID " : "";

                            // Returns rows sent at least 30 seconds ago with a valid Sent date, in
                            // Id order, at most 50 per run. Longer backlogs are drained over later
                            // runs as the local maximum advances. BranchId becomes the branch's
                            // AlternateID when it is set and non-zero, and the blank's own
                            // BranchId otherwise.
                            da.SelectCommand.CommandText = @"SELECT TblBlanks.Id, Sent, Client, Owner, Project, SendTo, Payment, PaymentAddr, 
                                PaymentPhone, TblBlanks.Email, TblBlanks.Telephone, TblBlanks.Address, TblBlanks.AlternateId, IF(TblBranches.AlternateID = 0 OR TblBranches.AlternateID IS NULL, BranchId, TblBranches.AlternateID) AS BranchId, RequestType FROM TblBlanks LEFT JOIN TblBranches ON TblBlanks.BranchId = TblBranches.Id WHERE 
                                (TblBlanks.Id > @maxOrderID " + postCallOrders + " ) AND YEAR(Sent)<>'0000' AND Sent IS NOT NULL AND Sent<ADDDATE(NOW(),INTERVAL -30 SECOND) ORDER BY TblBlanks.Id LIMIT 0,50";

                            da.SelectCommand.Parameters.AddWithValue("@maxOrderID", maxOrderID);

                            if (postCallOrders != "")
                            {
                                da.SelectCommand.Parameters.AddWithValue("@specialOrderID", specialOrderID);
                            }

                            DataSet ds = new DataSet();
                            da.Fill(ds);

                            // Orders are inserted with raw SQL on a separate connection, because
                            // their IDs must equal the remote Ids.
                            SqlConnection sqlCon = new SqlConnection(ModelContainerManager.GetConnectionString());
                            sqlCon.Open();

                            foreach (DataRow r in ds.Tables[0].Rows)
                            {
                                int branchId = Convert.ToInt32(r["BranchId"]);
                                // Rows for branch 0, for the selected branch, or any row when this
                                // is the central branch, count as new orders for the notification.
                                // Every row is still inserted.
                                if (branchId == 0 || branchId == Properties.Settings.Default.SelectedBranch || Properties.Settings.Default.IsCentralBranch)
                                {
                                    hasNewOrders = true; // если код дошел сюда, то значит имеется новый заказ
                                }

                                lastOrderId = Convert.ToInt32(r["Id"]); // все последующие блоки catch умеют показывать проблемный заказ

                                Order currentOrder = null;
                                // For a normal run, specialOrderID is 0 and every row takes this
                                // path. With special order 42, row 42 goes to the else branch.
                                // Other rows take this path only when EnableOrderDownloading is
                                // set, and are skipped otherwise.
                                if (specialOrderID == 0 || (lastOrderId != specialOrderID && specialOrderID != 0 && Properties.Settings.Default.EnableOrderDownloading))
                                {
                                    // Найдем проект для заказа. функция FindProjectID вернет ID найденного проекта либо 0
                                    int projectID = FindProjectID(EncodingPatcher.ConvertEncoding(r["Project"]), modelContainer);

                                    // Здесь нужно вручную указать ID заказа при помощи команды SET IDENTITY..., т.к. нам нужно именно такое присвоение индентификатоов, другого EF нам не позволит сделать
                                    SqlCommand cmd = new SqlCommand("SET IDENTITY_INSERT Orders ON", sqlCon);
                                    // IDENTITY_INSERT is a per-session setting in SQL Server, so
                                    // the insert below must reuse this same command and
                                    // connection.
                                    cmd.ExecuteNonQuery();

                                    // Если в базе этого заказа нет, то добавляем его в базу
                                    cmd.CommandText = "IF NOT EXISTS (SELECT * FROM Orders WHERE ID=@ID) BEGIN " +
                                                      "INSERT INTO Orders (ID, Sent, ProjectID, AlternateID, BranchID, IsBindedToCustomer, IsPrinted, IsResent, ShowAlways) " +
                                                      "VALUES(@ID, @Sent,  @ProjectID, @AlternateID, @BranchID, @IsBindedToCustomer, @IsPrinted, @IsResent, @ShowAlways) " +
                                                      "END";

                                    cmd.Parameters.AddWithValue("@ID", lastOrderId);
                                    cmd.Parameters.AddWithValue("@Sent", (DateTime)r["Sent"]);
                                    cmd.Parameters.AddWithValue("@ProjectID", projectID);
                                    cmd.Parameters.AddWithValue("@AlternateID", r["AlternateId"].ToString());
                                    cmd.Parameters.AddWithValue("@BranchID", branchId);
                                    cmd.Parameters.AddWithValue("@IsBindedToCustomer", false);
                                    cmd.Parameters.AddWithValue("@IsPrinted", false);
                                    cmd.Parameters.AddWithValue("@IsResent", false);
                                    cmd.Parameters.AddWithValue("@ShowAlways", false);

                                    cmd.ExecuteNonQuery();

                                    // Reads back the freshly inserted row through EF so the
                                    // related data can be set on a tracked entity.
                                    currentOrder = modelContainer.Orders.Where((or) => or.ID == lastOrderId).FirstOrDefault();

                                    InitOrderData(currentOrder, r);

                                    // The customer is matched by the Payment text and the
                                    // architect by the Owner text. A null result leaves that link
                                    // empty.
                                    currentOrder.Customer = FindClient(EncodingPatcher.ConvertEncoding(r["Payment"]), modelContainer, SearchClientType.Customer);
                                    currentOrder.Architect = FindClient(EncodingPatcher.ConvertEncoding(r["Owner"]), modelContainer, SearchClientType.Architect);

                                    modelContainer.SaveChanges();
                                }
                                else
                                {
                                    // Reached for non-special rows when EnableOrderDownloading is
                                    // off. Those rows are skipped entirely.
                                    if (lastOrderId != specialOrderID)
                                    {
                                        continue;
                                    }

                                    // A special order that already exists locally is left
                                    // unchanged. Only its deliveries are checked again below.
                                    currentOrder = modelContainer.Orders.Where((or) => or.ID == specialOrderID).FirstOrDefault();
                                    if (currentOrder == null)
                                    {
                                        int projectID = FindProjectID(EncodingPatcher.ConvertEncoding(r["Project"]), modelContainer);

                                        // Здесь нужно вручную указать ID заказа при помощи команды SET IDENTITY..., т.к. нам нужно именно такое присвоение индентификатоов, другого EF нам не позволит сделать
                                        SqlCommand cmd = new SqlCommand("SET IDENTITY_INSERT Orders ON", sqlCon);
                                        cmd.ExecuteNonQuery();

                                        // This insert has no existence guard because the lookup
                                        // above has just found no order with this ID.
                                        cmd.CommandText = "INSERT INTO Orders (ID, Sent, ProjectID, AlternateID, BranchID, IsBindedToCustomer, IsPrinted, IsResent, ShowAlways) VALUES(@ID, @Sent,  @ProjectID, @AlternateID, @BranchID, @IsBindedToCustomer, @IsPrinted, @IsResent, @ShowAlways)";
                                        
                                        cmd.Parameters.AddWithValue("@ID", Convert.ToInt32(r["Id"]));
                                        cmd.Parameters.AddWithValue("@Sent", (DateTime)r["Sent"]);
                                        cmd.Parameters.AddWithValue("@ProjectID", projectID);
                                        cmd.Parameters.AddWithValue("@AlternateID", r["AlternateId"].ToString());
                                        cmd.Parameters.AddWithValue("@BranchID", Convert.ToInt32(r["BranchId"]));
                                        cmd.Parameters.AddWithValue("@IsBindedToCustomer", false);
                                        cmd.Parameters.AddWithValue("@IsPrinted", false);
                                        cmd.Parameters.AddWithValue("@IsResent", false);
                                        cmd.Parameters.AddWithValue("@ShowAlways", false);
                                        
                                        cmd.ExecuteNonQuery();

                                        currentOrder = modelContainer.Orders.Where((or) => or.ID == specialOrderID).FirstOrDefault();

                                        InitOrderData(currentOrder, r);

                                        currentOrder.Customer = FindClient(EncodingPatcher.ConvertEncoding(r["Payment"]), modelContainer, SearchClientType.Customer);
                                        currentOrder.Architect = FindClient(EncodingPatcher.ConvertEncoding(r["Owner"]), modelContainer, SearchClientType.Architect);

                                        modelContainer.SaveChanges();
                                    }
                                }

                                // Deliveries are added for orders of this branch or branch 0. A
                                // special order also gets its deliveries when its ShowAlways flag
                                // is false.
                                PhpSerializer phps = new PhpSerializer();
                                // Добавление доставок в таблицу
                                if (Properties.Settings.Default.SelectedBranch == currentOrder.BranchID|| currentOrder.BranchID == 0 || (currentOrder.ID == specialOrderID && !currentOrder.ShowAlways))
                                {
                                    try
                                    {
                                        // SendTo holds PHP-serialized data. A null result skips
                                        // the rest of this row.
                                        Hashtable deliveries = phps.Unserialize(r["SendTo"].ToString(), true);
                                        if (deliveries == null) continue;

                                        // Integer keys are processed in ascending order. Each
                                        // value is a table whose field names end in key+1; for
                                        // example, key 0 gives "cname1", "qty1" and "t1".
                                        foreach (int key in deliveries.Keys.OfType<int>().OrderBy((k) => { return k; }))
                                        {
                                            Hashtable deliv = (Hashtable)deliveries[key];

                                            int index = key + 1;
                                            // Entries whose receiver name is missing or blank are
                                            // ignored.
                                            if (deliv["cname" + index] != null && deliv["cname" + index].ToString().Trim().Length > 0)
                                            {
                                                // Появляется ошибка, если идентификатор кол-ва элемента не правильно распозналось, мы пытаемся предотвратить половину ошибок таким путем.
                                                var quantityStr = deliv["qty" + index].ToString().Trim();

                                                // A quantity that does not parse becomes 0, and the
                                                // check below then skips the entry.
                                                if (!Int32.TryParse(quantityStr, out Int32 quantity))
                                                {
                                                    quantity = 0;
                                                }

                                                String address = deliv["t" + index].ToString();
                                                String receiver = deliv["cname" + index].ToString();
                                                // A delivery that has the same address and receiver
                                                // as an existing one is not added again, so a
                                                // refetched order does not duplicate its deliveries.
                                                if (quantity > 0 && currentOrder.CallDeliveries.Where(cd => cd.Address == address && cd.Receiver == receiver).Count() == 0)
                                                {
                                                    // Quantity keeps the original text, not the parsed
                                                    // number. ValidTill is Sent plus the configured
                                                    // DeliveryTime span.
                                                    CallDelivery newCallDelivery = new CallDelivery()
                                                    {
                                                        Quantity = quantityStr,
                                                        Address = address,
                                                        Client = FindClient(receiver, modelContainer, SearchClientType.Receiver),
                                                        CallTime = currentOrder.Sent,
                                                        ValidTill = currentOrder.Sent.Add(Properties.Settings.Default.DeliveryTime),
                                                        Receiver = receiver,
                                                        State = false,
                                                        UniqueID = 0
                                                    };

                                                    currentOrder.CallDeliveries.Add(newCallDelivery);
                                                    // Saving each delivery on its own gives it a
                                                    // database ID before that ID is used in the tracking
                                                    // DeliveryID below.
                                                    modelContainer.SaveChanges();

                                                    try
                                                    {
                                                        // The delivery is refreshed from the store, detached
                                                        // from this short-lived context, and attached to the
                                                        // shared UI context on the dispatcher thread. Any
                                                        // failure in this handover is ignored.
                                                        modelContainer.Refresh(System.Data.Objects.RefreshMode.StoreWins, newCallDelivery);
                                                        modelContainer.CallDeliveries.Detach(newCallDelivery);
                                                        // Ниже идет асинхронная операция для корректного сохранения Доставки в базе данных.
                                                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                        {
                                                            ModelContainerHelper.Instance.ModelContainer.CallDeliveries.Attach(newCallDelivery);
                                                        }));
                                                    }
                                                    catch { }

                                                    if (Properties.Settings.Default.EnableTracking)
                                                    {
                                                        try
                                                        {
                                                            // A reopen raises StateChange, which rearms the
                                                            // timer for one second. That run then finds the lock
                                                            // still held and only reschedules itself.
                                                            if (remoteConnection.State != ConnectionState.Open)
                                                            {
                                                                remoteConnection.Close();
                                                                remoteConnection.Open();
                                                            }

                                                            // По каким-то причинам в офисах кэшируемое свойство BranchID не соответствует действительности до последующего повторного 
                                                            // перезапуска приложения, для этого мной был добавлен текущий отдел для исключения текущего риска. (Все подотделы офисов имеют BranchID = 0)
                                                            if (currentOrder.BranchID == 0 || currentOrder.BranchID == Properties.Settings.Default.SelectedBranch)
                                                            {
                                                                // REPLACE INTO inserts the row or, if an existing
                                                                // row has the same key, replaces it, so a repeat
                                                                // does not fail.
                                                                MySqlCommand trackCmd = new MySqlCommand("REPLACE INTO TblTracking (OrderID, DeliveryID, DeliveryAddress, Received, Quantity) VALUES(@oid, @did, @address, NOW(),@qty)", remoteConnection);
                                                                trackCmd.Parameters.AddWithValue("@oid", lastOrderId);
                                                                // The DeliveryID is the selected branch number
                                                                // followed by the local delivery ID padded to six
                                                                // digits. For example, branch 3 and ID 42 give
                                                                // 3000042.
                                                                trackCmd.Parameters.AddWithValue("@did", Int32.Parse(Properties.Settings.Default.SelectedBranch.ToString() + String.Format("{0:D6}", newCallDelivery.ID)));
                                                                trackCmd.Parameters.AddWithValue("@address", (newCallDelivery.Receiver + " / " + newCallDelivery.Address));
                                                                trackCmd.Parameters.AddWithValue("@qty", newCallDelivery.Quantity);
                                                                trackCmd.ExecuteNonQuery();
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            ExceptionOccured(this, new UnhandledExceptionEventArgs(new Exception("Error adding Delivery to tracking system. Order #" + lastOrderId + ".\r\n" + ex.Message), false));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Этот exception был бы очень важен, если бы не было триггеров которые уменьшают угрозу связанную
                                        // с тем что номер последнего полученного заказа будет уменьшен на 1. К сожалению он может
                                        // случиться при очередном обновлении версии и может никто на это не обратить внимание
                                        if (ExceptionOccured != null)
                                        {
                                            // A failure in one order's delivery data is reported,
                                            // and the loop carries on with the next row.
                                            exceptionOrder = lastOrderId;
                                            ExceptionOccured(this, new UnhandledExceptionEventArgs(new Exception("Exception while processing Delivery info. Order #" + lastOrderId + ".\r\n" + ex.Message, ex.InnerException), false));
                                        }
                                    }
                                }
                            }

                            // Reached only when no exception escapes the loop. An outer failure
                            // leaves this connection to the catch path.
                            sqlCon.Close();
                        }
                        catch (Exception ex)
                        {
                            // Этот exception был бы очень важен, если б не было триггеров которые уменьшают угрозу связанную
                            // с тем что номер последнего полученного заказа будет уменьшен на 1. К сожалению он может
                            // случиться при очередном обновлении версии и может никто на это не обратить внимание
                            if (ExceptionOccured != null)
                            {
                                // Any failure up to this point ends the batch. It is reported with
                                // the last order ID reached.
                                exceptionOrder = lastOrderId;
                                ExceptionOccured(this, new UnhandledExceptionEventArgs(new Exception("Exception while processing Order #" + lastOrderId + ".\r\n" + ex.Message, ex.InnerException), false));
                            }
                        }

                        // The cross-process flag is cleared whether the run succeeded or failed,
                        // because the catch above does not rethrow.
                        SetIsLoadingGlobal(modelContainer, false);
                    }

                    // The lock is released after the using block disposes the private context.
                    ModelContainerHelper.Locked = false; // Разблокируем контекст базы. В случае exception'а контекст базы тоже будет разблокирован.

                    // The main window is told on the UI thread, and specialOrderID is reset there.
                    // Because BeginInvoke does not wait, the field may still be non-zero at the
                    // check below, which suppresses NewOrdersReceived for this run.
                    if (specialOrderID != 0)
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ((MainWindow)System.Windows.Application.Current.MainWindow).NotifyLoadSpecialOrder(specialOrderID);
                            specialOrderID = 0;
                        }));

                        // With regular downloading turned off, the loader exists only for
                        // on-demand orders. It stops the timer and closes the connection, and
                        // returns without rescheduling.
                        if (!Properties.Settings.Default.EnableOrderDownloading)
                        {
                            this.Finish();
                            return;
                        }
                    }

                    if (hasNewOrders && NewOrdersReceived != null && specialOrderID == 0)
                    {
                        NewOrdersReceived(this, null); // Notify that we've got new orders
                    }
                }

                // Each callback schedules the next one, so runs never overlap through the timer
                // itself.
                StartTimer(30 * 1000); // через 30 секунд таймер снова запускает загрузку новых заказов из внешней БД
            });            
        }

        /// <summary>
        /// Writes "True" or "False" through ModelContainerManager. Any exception is swallowed, so a
        /// failed write leaves the old value in place.
        /// </summary>
        private void SetIsLoadingGlobal(DeliveryMasterModelContainer modelContainer, bool v)
        {
            try
            {
                // Если эта настройка отсутствует, то создаем её принудительно
                ModelContainerManager.SetGlobalSetting(modelContainer, ORDER_LOADING_GLOBAL, v.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Returns true only when the setting exists, parses as true, and was modified within the
        /// last 3 minutes. For example, a flag set at 10:00 and read at 10:04 counts as not
        /// loading. A missing setting, an unparsable value, or an error all count as not loading.
        /// </summary>
        private bool GetIsLoadingGlobal(DeliveryMasterModelContainer modelContainer)
        {
            try
            {
                GlobalSetting setting = modelContainer.GlobalSettings.Where(s => s.Name == ORDER_LOADING_GLOBAL).FirstOrDefault();
                if (setting != null)
                {
                    bool b = Boolean.Parse(setting.Value);
                    if (b)
                    {
                        //если уже 3 минуты в состоянии "идёт загрузка", то считаем, что возникла ошибка и блокировку прошу снять:
                        if (DateTime.Now.AddMinutes(-3) > setting.Modified)
                            return false;
                    }

                    return b;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Due time is in milliseconds. Period -1 makes the timer fire once.
        /// </summary>
        private void StartTimer(int delay)
        {
            loadOrderTimer.Change(delay, -1);
        }

        /// <summary>
        /// Sets both due time and period to -1, which stops the timer until the next Change.
        /// </summary>
        private void StopTimer()
        {
            loadOrderTimer.Change(-1, -1);
        }

        /// <summary>
        /// Returns true only after a successful Open, which also starts loading through
        /// StateChange. It returns false without trying when the connection test flag in settings
        /// is not set, and also when Open throws.
        /// </summary>
        public bool Start()
        {
            try
            {
                if (Properties.Settings.Default.IsOMConnectionTestSucceed)
                {
                    remoteConnection.ConnectionString = Properties.Settings.Default.OMConnectionStringProper;
                    remoteConnection.Open();

                    return true;
                }
            }
            catch (Exception ex)
            {
                if (this.ExceptionOccured != null)
                {
                    ExceptionOccured(this, new UnhandledExceptionEventArgs(new Exception("An exception occured while startup: " + ex.Message), false));
                }
            }

            return false;
        }

        /// <summary>
        /// Only the transition to Open is handled, so closing or breaking the connection leaves
        /// IsStarted as it is. A closed connection is found by the state check inside the timer run
        /// instead.
        /// </summary>
        void remoteConnection_StateChange(object sender, StateChangeEventArgs e)
        {
            if (e.CurrentState == ConnectionState.Open)
            {
                this.StartTimer(1000);
                this.IsStarted = true;
            }
        }

        /// <summary>
        /// Non-zero while an on-demand order is pending. It is read by the timer callback and reset
        /// on the UI thread after the main window is notified.
        /// </summary>
        int specialOrderID;
        /// <summary>
        /// Shows the wait cursor and waits at most 3 × 100 ms for the lock, then sets the order and
        /// fires the timer after 100 ms. If the lock is still held by then, that run skips and the
        /// order is picked up about 30 seconds later.
        /// </summary>
        public void LoadSpecialOrder(object sender, int orderID)
        {
            System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
            Int32 retryCounter = 3;
            while (ModelContainerHelper.Locked && retryCounter > 0)
            {
                --retryCounter;
                Thread.Sleep(100);
            }
            specialOrderID = orderID;
            StartTimer(100);
        }

        /// <summary>
        /// Stops the timer before closing the connection, so later runs do not start. A run that is
        /// already executing is not interrupted.
        /// </summary>
        public void Finish()
        {
            StopTimer();
            remoteConnection.Close();
            IsStarted = false;
        }
    }
}
