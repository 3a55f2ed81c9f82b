/*
 * Code-behind of the orders tab. Listing goes through the inherited DataProvider: Refresh and
 * Search ask GetRange for the orders, then reselect by ID among the list's items. The current
 * order, its data and its deliveries are watched through PropertyChanged, so any edit enables
 * Apply and Reset. Apply saves and reports changed quantities through CallDeliveryAdded, and
 * adding or deleting deliveries raises CallDeliveryAdded or CallDeliveryDeleted for the owner.
 * Printing fills per-delivery templates and goes out by one of three routes before marking the
 * order printed. Password checks are delegated to the SecuredAction handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using DeliveryMaster.DataModel;
using DeliveryMaster.Remote.BrivevioServiceReference;
using DeliveryMaster.Tools;
using Path = System.IO.Path;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// The Orders tab: orders downloaded from the order site or added by hand, their deliveries,
    /// printed order notes, the orders-for-scanning report and the Brivevio upload.
    /// </summary>
    public partial class OrdersControl : FramedControlBase, IRefreshable
    {
        /// <summary>
        /// Passed to SecuredAction as CheckPassword before printing an order of a blocked client.
        /// </summary>
        public static readonly DependencyProperty PrintPasswordProperty =
            DependencyProperty.Register("PrintPassword", typeof(string), typeof(OrdersControl));

        /// <summary>
        /// The property setter keeps the SpecialOrderLoaded handler attached to the current loader
        /// only.
        /// </summary>
        private ISpecialOrderLoader specialOrderLoader;
        private bool hasBrivevio;
        /// <summary>
        /// Makes the first Loaded that finds a DataProvider do the initial setup once. Loaded can
        /// fire again when the control re-enters the visual tree.
        /// </summary>
        private bool firstLoad = true;
        /// <summary>
        /// True until the first browser print, so with ShowPrinterSetup the printer dialog is
        /// offered at most once per control.
        /// </summary>
        private bool checkPrint = true;
        /// <summary>
        /// The order being watched. During SelectionChanged it still holds the order being left,
        /// whose unsaved edits are settled before it is replaced.
        /// </summary>
        private Order currentOrder;
        /// <summary>
        /// Non-null only while a browser print is pending, so LoadCompleted prints after that
        /// navigation and ignores the others.
        /// </summary>
        private Order printedOrder;
        /// <summary>
        /// Deliveries whose Quantity was edited since the last Apply or Reset. Being a set, each
        /// delivery is reported once however often it is edited.
        /// </summary>
        private readonly HashSet<CallDelivery> changedQuantities = new HashSet<CallDelivery>();

        public OrdersControl()
        {
            InitializeComponent();
            // The default range runs from yesterday to today.
            startDatePicker.SelectedDate = DateTime.Now.AddDays(-1).Date;
            endDatePicker.SelectedDate = DateTime.Now.Date;
            Loaded += new RoutedEventHandler(OrdersControl_Loaded);
        }

        #region Events

        public event SecuredActionDelegate SecuredAction;
        public event CallDeliveryAddedDelegate CallDeliveryAdded;
        public event CallDeliveryDeletedDelegate CallDeliveryDeleted;
        public event BreakBindingDelegate OnBreakBinding;

        #endregion

        #region Properties

        public string PrintPassword
        {
            get { return (string)GetValue(PrintPasswordProperty); }
            set { SetValue(PrintPasswordProperty, value); }
        }

        /// <summary>Client numbers "from-to" left out of client searches.</summary>
        public string Range { get; set; }

        public bool IsAltCentral { get; set; }

        /// <summary>Orders of blocked clients are printed after the print password instead of refused.</summary>
        public bool IsAltBlockedUsers { get; set; }

        public bool ChromePrinting { get; set; }

        /// <summary>Folder of the scanned, signed order notes (files named by order number).</summary>
        public string ScanPath { get; set; }

        public string CompanyName { get; set; }

        public string TaxID { get; set; }

        public bool NeedSinging { get; set; }

        public bool NeedSigningAlways { get; set; }

        /// <summary>Orders without a customer may be printed.</summary>
        public bool IsPrintUnbinded { get; set; }

        public bool HasBrivevio
        {
            get { return hasBrivevio; }
            set
            {
                hasBrivevio = value;
                // The upload button shows only when this flag is on.
                brivevioButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string BrivevioProxy { get; set; }

        public string BrivevioLogin { get; set; }

        public string BrivevioPassword { get; set; }

        public bool DontAskPasswordAtManualOrder { get; set; }

        public bool ShowPrinterSetup { get; set; }

        public bool DisplayQuanity { get; set; }

        public bool CreateQrCode { get; set; }

        public bool UseAdvancedZebraPrinting { get; set; }

        public string ClientURL { get; set; }

        public string SecurityToken { get; set; }

        public int BranchID { get; set; }

        public ISpecialOrderLoader SpecialOrderLoader
        {
            get { return specialOrderLoader; }
            set
            {
                // Unhooks the previous loader before replacing it, so the old loader no longer
                // reaches this control.
                if (specialOrderLoader != null)
                {
                    specialOrderLoader.SpecialOrderLoaded -= new OnSpecialOrderLoaded(specialOrderLoader_SpecialOrderLoaded);
                }
                specialOrderLoader = value;
                if (specialOrderLoader != null)
                {
                    specialOrderLoader.SpecialOrderLoaded += new OnSpecialOrderLoaded(specialOrderLoader_SpecialOrderLoaded);
                }
            }
        }

        private Order SelectedOrder
        {
            get { return ordersListBox.SelectedItem as Order; }
        }

        #endregion

        protected override void SetFrameWidth(double newValue)
        {
            frameColumnDefinition.Width = new GridLength(newValue, GridUnitType.Pixel);
        }

        private void OrdersControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a DataProvider there is nothing to list, and firstLoad stays true so a later
            // Loaded tries again.
            if (firstLoad && DataProvider != null)
            {
                firstLoad = false;
                // Central branches start out listing the orders of all branches.
                allBranchCheckBox.IsChecked = IsCentral || IsAltCentral;
                Refresh(false);
            }
        }

        #region Listing and searching

        public void Refresh()
        {
            Refresh(false);
        }

        /// <summary>
        /// Lists the orders of the chosen dates and branches again; an automatic refresh leaves
        /// unsaved edits alone. The selected order stays selected.
        /// </summary>
        public void Refresh(bool automatic)
        {
            // An automatic refresh is skipped while applyButton is enabled, that is, while the
            // current order has unsaved edits, so they are not replaced under the user.
            if (DataProvider == null || (automatic && applyButton.IsEnabled))
            {
                return;
            }
            // With nothing selected, 0 is passed. SelectOrder then changes the selection only if
            // an order with ID 0 is listed.
            int selectedID = SelectedOrder != null ? SelectedOrder.ID : 0;
            DataProvider.GetRange<Order>(CurrentConditions(null), null);
            SelectOrder(selectedID);
        }

        private CommonFilterConditions CurrentConditions(string userCommentsFilter)
        {
            // An empty date picker counts as today.
            DateTime start = startDatePicker.SelectedDate ?? DateTime.Now.Date;
            DateTime end = endDatePicker.SelectedDate ?? DateTime.Now.Date;
            // The end is moved to 23:59:59, so orders sent during the last chosen day are
            // included. A single day D spans D 00:00:00 to D 23:59:59.
            return new CommonFilterConditions
            {
                StartDate = start.Date,
                EndDate = end.Date.AddHours(23).AddMinutes(59).AddSeconds(59),
                AllBranches = allBranchCheckBox.IsChecked == true,
                CurrentBranchID = BranchID,
                UserCommentsFilter = userCommentsFilter
            };
        }

        private void SelectOrder(int orderID)
        {
            // Only orders currently listed can be selected. An ID that is not in the list leaves
            // the selection as it was.
            Order order = ordersListBox.Items.OfType<Order>().FirstOrDefault(o => o.ID == orderID);
            if (order != null)
            {
                ordersListBox.SelectedItem = order;
                ordersListBox.ScrollIntoView(order);
            }
        }

        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private void searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Search();
            }
        }

        /// <summary>Searches by number, alternate number or client name, or lists by dates when no text is given.</summary>
        private void Search()
        {
            if (DataProvider == null)
            {
                return;
            }
            string text = searchTextBox.Text.Trim();
            // An empty search box falls back to the date and branch listing.
            if (text.Length == 0)
            {
                Refresh(false);
            }
            else
            {
                DataProvider.GetRange<Order>(text, innerSearchCheckBox.IsChecked == true);
            }
        }

        private void orderNumberTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            int orderID;
            // Only Enter with a whole number in the box looks the order up. Other keys or text do
            // nothing.
            if (e.Key != Key.Return || DataProvider == null || !Int32.TryParse(orderNumberTextBox.Text.Trim(), out orderID))
            {
                return;
            }
            // An order already known to DataProvider is shown at once, without downloading it.
            Order order = DataProvider.Get<Order>(orderID);
            if (order != null)
            {
                ShowOrder(order);
            }
            else if (SpecialOrderLoader != null)
            {
                // Not here yet: download this one order from the order site.
                SpecialOrderLoader.LoadSpecialOrder(orderID);
            }
        }

        private void specialOrderLoader_SpecialOrderLoaded(object sender, SpecialOrderLoadEventArgs ea)
        {
            // The loader reports only the ID. The order itself is read back from DataProvider
            // before it is added to the list.
            Order order = DataProvider.Get<Order>(ea.SpecialOrderID);
            if (order == null)
            {
                // Reported when the loader finished but DataProvider still has no order with that
                // ID.
                MessageBox.Show("Order " + ea.SpecialOrderID + " was not found.");
                return;
            }
            DataProvider.AddTo<Order, Order>(order, order);
            // Apply and Reset are disabled, since adding the loaded order is not a user edit.
            EnableButtons(false);
            SelectOrder(order.ID);
        }

        /// <summary>Selects a found order, adding it to the list when it is not shown.</summary>
        private void ShowOrder(Order order)
        {
            // In extra mode the order is added to the current list. Otherwise, a list that lacks
            // it is replaced by a search for its ID, after which it can be selected.
            if (DataProvider.GetIsExtra())
            {
                DataProvider.AddTo<Order, Order>(order, order);
                EnableButtons(false);
            }
            else if (!ordersListBox.Items.Contains(order))
            {
                DataProvider.GetRange<Order>(order.ID.ToString(), false);
            }
            SelectOrder(order.ID);
        }

        #endregion

        #region Editing

        private void ordersListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Leaving an order with unsaved edits asks the user: Yes saves them, and No cancels
            // them on the order being left.
            if (currentOrder != null && applyButton.IsEnabled)
            {
                if (MessageBox.Show(LocalizationHelper.Instance["NotSavedChangesMessageText"], LocalizationHelper.Instance["Confirmation"],
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Apply();
                }
                else
                {
                    Reset(currentOrder);
                }
            }
            // The old order is unwatched before the new one is watched, so edits to an order no
            // longer selected do not enable the buttons.
            Watch(currentOrder, false);
            currentOrder = SelectedOrder;
            Watch(currentOrder, true);
            // The details can be edited only while an order is selected.
            orderDetailsGrid.IsEnabled = currentOrder != null;
            EnableButtons(false);
        }

        /// <summary>Follows the changes of an order, its data and its deliveries.</summary>
        private void Watch(Order order, bool watch)
        {
            if (order == null)
            {
                return;
            }
            // The order, its OrderData when present, and every delivery are watched.
            List<INotifyPropertyChanged> items = new List<INotifyPropertyChanged> { order };
            if (order.OrderData != null)
            {
                items.Add(order.OrderData);
            }
            items.AddRange(order.CallDeliveries);
            foreach (INotifyPropertyChanged item in items)
            {
                // Removing the handler before adding it keeps one handler per item, because
                // Watch(order, true) runs again for an order already watched after a delivery is
                // added.
                item.PropertyChanged -= new PropertyChangedEventHandler(order_PropertyChanged);
                if (watch)
                {
                    item.PropertyChanged += new PropertyChangedEventHandler(order_PropertyChanged);
                }
            }
        }

        private void order_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Quantity changes on deliveries are kept for reporting at Apply. Any property
            // change enables the buttons.
            if (e.PropertyName == "Quantity" && sender is CallDelivery)
            {
                changedQuantities.Add((CallDelivery)sender);
            }
            EnableButtons(true);
        }

        private void EnableButtons(bool enable)
        {
            // Apply and Reset are always enabled or disabled together.
            applyButton.IsEnabled = resetButton.IsEnabled = enable;
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            Apply();
        }

        private void Apply()
        {
            // Commits a pending row edit in the grid, so its values are in the entities before
            // Save.
            callDeliveryDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            // If Save throws, the reports are not sent and changedQuantities and the buttons stay
            // as they were.
            DataProvider.Save();
            // The tracking system learns the new quantities.
            changedQuantities.ToList().ForEach(cd => RaiseCallDeliveryAdded(cd.ID));
            // Cleared so the next Apply reports only newer edits.
            changedQuantities.Clear();
            EnableButtons(false);
        }

        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(LocalizationHelper.Instance["ReplaceAllChangesMessageText"], LocalizationHelper.Instance["Question"],
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The grid's pending row edit is cancelled first, so it does not write old input
                // back after the entities are reverted.
                callDeliveryDataGrid.CancelEdit(DataGridEditingUnit.Row);
                Reset(SelectedOrder);
            }
        }

        private void Reset(Order order)
        {
            if (order != null)
            {
                // The order, its OrderData and each delivery are cancelled separately through
                // DataProvider.
                DataProvider.Cancel<Order>(order);
                DataProvider.Cancel<OrderData>(order.OrderData);
                order.CallDeliveries.ToList().ForEach(cd => DataProvider.Cancel<CallDelivery>(cd));
            }
            changedQuantities.Clear();
            EnableButtons(false);
        }

        private void validTillTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The converter reads the delivery's date from the text box it is given.
            TextBox textBox = (TextBox)sender;
            // Created for each text box as it loads, because ConverterParameter holds that
            // particular box.
            textBox.SetBinding(TextBox.TextProperty, new Binding("ValidTill")
            {
                Converter = (IValueConverter)FindResource("DateToTimeStringValueConverter"),
                ConverterParameter = textBox
            });
        }

        private bool clientTextBox_PerformSearch(object o, PerformSearchEventArgs e)
        {
            string text = e.Data.ToString();
            // Fewer than two characters start no search. The handler always returns true, and the
            // box lists whatever SetDirectSearchResults receives.
            if (text.Length >= 2)
            {
                SearchData search = new SearchData { SearchString = text, Internal = false };
                // Range is used only in the form of two whole numbers joined by a dash, with
                // optional spaces, for example "100 - 199". Any other value, or null, is not
                // passed on.
                if (Range != null && Regex.IsMatch(Range, @"^\s*\d+\s*-\s*\d+\s*$"))
                {
                    search.Range = Range;
                }
                (o as AutoCompleteTextBox).SetDirectSearchResults(DataProvider.GetRange<Client>(search, this));
            }
            return true;
        }

        /// <summary>A picked customer is bound to the order, so later orders of the same payer get it too.</summary>
        private void customerTextBox_ApplyFilter(object sender, RoutedEventArgs e)
        {
            Client customer = customerTextBox.SelectedItem as Client;
            Order order = SelectedOrder;
            // Runs when the picked customer differs or the order is not bound yet. Picking the
            // already bound customer again does nothing.
            if (order != null && customer != null && (order.Customer != customer || !order.IsBindedToCustomer))
            {
                order.Customer = customer;
                // The order takes the customer's signing rule, which PrepareRow later reads for
                // the signature box.
                order.NeedSigning = customer.NeedSigning;
                order.IsBindedToCustomer = true;
                // Saved at once, unlike the architect change, which only enables Apply.
                DataProvider.Save();
                EnableButtons(false);
            }
        }

        private void architectTextBox_ApplyFilter(object sender, RoutedEventArgs e)
        {
            Client architect = architectTextBox.SelectedItem as Client;
            Order order = SelectedOrder;
            if (order != null && architect != null && order.Architect != architect)
            {
                // Left unsaved: Apply saves it and Reset undoes it.
                order.Architect = architect;
                EnableButtons(true);
            }
        }

        private void breakBindingButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedOrder != null && OnBreakBinding != null)
            {
                // The owner's handler does the unbinding on the order passed as SrcOrder, and the
                // buttons are disabled once it returns.
                OnBreakBinding(this, new BreakBindingEventArgs { SrcOrder = SelectedOrder });
                EnableButtons(false);
            }
        }

        #endregion

        #region Orders and deliveries

        private bool PassSecuredAction(string password)
        {
            // With no handler attached, every secured action is refused.
            if (SecuredAction == null)
            {
                return false;
            }
            // The handler sets ActionPassed. CheckPassword is null for the manual order check and
            // PrintPassword for printing a blocked client's order.
            SecuredActionEventArgs sae = new SecuredActionEventArgs { ActionPassed = false, CheckPassword = password };
            SecuredAction.Invoke(this, sae);
            return sae.ActionPassed;
        }

        private void addOrderButton_Click(object sender, RoutedEventArgs e)
        {
            // The password check runs unless DontAskPasswordAtManualOrder is set, and a failed
            // check adds nothing.
            if (!DontAskPasswordAtManualOrder && !PassSecuredAction(null))
            {
                return;
            }
            DataProvider.Add<Order>();
            // The new order is taken to be the last item in the list.
            Order order = ordersListBox.Items.OfType<Order>().LastOrDefault();
            if (order != null)
            {
                ordersListBox.SelectedItem = order;
                ordersListBox.ScrollIntoView(order);
                // Reports the new order's delivery with the highest ID, if Add created one.
                RaiseNewestCallDeliveryAdded(order);
            }
        }

        private void addCallDeliveryButton_Click(object sender, RoutedEventArgs e)
        {
            Order order = SelectedOrder;
            if (order != null)
            {
                DataProvider.AddTo<Order, CallDelivery>(order, null);
                // Watched again so that the new delivery's changes also enable Apply.
                Watch(order, true);
                RaiseNewestCallDeliveryAdded(order);
            }
        }

        private void RaiseNewestCallDeliveryAdded(Order order)
        {
            if (order.CallDeliveries.Count > 0)
            {
                // The highest ID counts as the newest. Deliveries 12, 15 and 14 report 15.
                RaiseCallDeliveryAdded(order.CallDeliveries.Max(cd => cd.ID));
            }
        }

        private void RaiseCallDeliveryAdded(int callDeliveryID)
        {
            if (CallDeliveryAdded != null)
            {
                CallDeliveryAdded(this, new CallDeliveryEventArgs { CallDeliveryID = callDeliveryID });
            }
        }

        private void deleteCallDeliveryButton_Click(object sender, RoutedEventArgs e)
        {
            CallDelivery cd = (sender as Button).DataContext as CallDelivery;
            // Deletion needs CanDelete and an OK. If either is missing, nothing changes.
            if (cd == null || !cd.CanDelete ||
                MessageBox.Show(LocalizationHelper.Instance["DeleteCallConfirmation"], LocalizationHelper.Instance["Confirmation"],
                    MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            // The tracking system looks the delivery up before it is gone.
            if (CallDeliveryDeleted != null)
            {
                CallDeliveryDeleted(this, new CallDeliveryEventArgs { CallDeliveryID = cd.ID });
            }
            // The deleted delivery is unwatched and dropped from the pending reports, so Apply
            // does not report it.
            cd.PropertyChanged -= new PropertyChangedEventHandler(order_PropertyChanged);
            changedQuantities.Remove(cd);
            DataProvider.Delete<CallDelivery>(cd);
            // The deletion is saved at once, without waiting for Apply.
            DataProvider.Save();
        }

        #endregion

        #region Printing

        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            Order order = SelectedOrder;
            if (order == null)
            {
                return;
            }
            // An order with no CustomerID prints only when IsPrintUnbinded is set.
            if (order.CustomerID == null && !IsPrintUnbinded)
            {
                MessageBox.Show("Order " + order.ID + " has no customer and cannot be printed.");
                return;
            }
            // The order counts as blocked when its customer or its architect is Locked.
            bool blocked = (order.Customer != null && order.Customer.Locked) || (order.Architect != null && order.Architect.Locked);
            if (blocked && !IsAltBlockedUsers)
            {
                MessageBox.Show("The client of order " + order.ID + " is blocked.");
                return;
            }
            // With IsAltBlockedUsers, a blocked order still needs the print password through
            // SecuredAction.
            if (blocked && !PassSecuredAction(PrintPassword))
            {
                return;
            }
            PrintOrder(order);
        }

        private static string ReadTemplate(string name)
        {
            // Templates are resources of this assembly read through a pack URI. For example, name
            // OrderReportTemplate1 reads OrderReportTemplate1.htm.
            using (TextReader tr = new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/DeliveryMaster.Controls;component/" + name + ".htm")).Stream))
            {
                return tr.ReadToEnd();
            }
        }

        private void PrintOrder(Order order)
        {
            // The zebra route applies only when ChromePrinting is off. The templates with suffix
            // "1" belong to it.
            bool zebra = UseAdvancedZebraPrinting && !ChromePrinting;
            string suffix = zebra ? "1" : "";
            string rowTemplate = ReadTemplate("OrderReportRowTemplate" + suffix);
            string rows = "";
            // Only deliveries with Print set are included, in ID order, each filling a copy of the
            // row template.
            foreach (CallDelivery cd in order.CallDeliveries.Where(c => c.Print).OrderBy(c => c.ID))
            {
                rows += PrepareRow(rowTemplate, order, cd, zebra);
            }
            // All rows together replace the single {ROWS} placeholder of the page template.
            string doc = ReadTemplate("OrderReportTemplate" + suffix).Replace("{ROWS}", rows);

            if (ChromePrinting)
            {
                if (!ChromePrintingProvider.GetInstance().CanPrintChrome)
                {
                    MessageBox.Show("Chrome browser has not been installed!");
                    return;
                }
                // Before printing, TryKillChrome is called, and TryPrint then gets the order ID,
                // the number 2 and the filled document.
                ChromePrintingProvider.GetInstance().TryKillChrome();
                ChromePrintingProvider.GetInstance().TryPrint(order.ID, 2, doc);
            }
            else if (zebra)
            {
                WayBillControl.PrintOnZebra(Path.GetTempPath() + "OrderZebra" + order.ID + ".txt", doc);
            }
            else
            {
                // A page file rather than a string, so the browser shows the barcode images.
                string fileNameToPrint = Path.GetTempPath() + "Order" + order.ID + ".html";
                File.WriteAllText(fileNameToPrint, doc, new UTF8Encoding(false));
                // Remembered so that LoadCompleted prints this page and marks this order as
                // printed.
                printedOrder = order;
                printerHelperWebBrowser.Navigate(new Uri(fileNameToPrint));
                // Returns without marking, because the page is printed and marked only once the
                // browser has loaded it.
                return;
            }
            // The ChromePrinting and zebra routes mark the order printed as soon as they return.
            MarkPrinted(order);
        }

        private string PrepareRow(string template, Order order, CallDelivery cd, bool zebra)
        {
            // The UniqueID padded to eight digits, so 4521 gives 00004521. It is the barcode text
            // and follows "QR" in the QR code's name.
            string deliveryID = String.Format("{0:D8}", cd.UniqueID);
            // Zebra rows get no image. Otherwise, CreateCode's result is made into an absolute URI
            // for the page.
            string barcode = zebra ? "" : new Uri(new Barcode128B().CreateCode(deliveryID, 2, 50, true)).AbsoluteUri;
            // The QR code links to the delivery path page on ClientURL, keyed by SrcUniqueID, or
            // by the delivery's own UniqueID when SrcUniqueID is null.
            string qrCode = (CreateQrCode && !zebra)
                ? new Uri(QrCodeHelper.CreateCode("QR" + deliveryID, "http://" + ClientURL + "/admin/deliverypath.php?srcUniqueID=" + (cd.SrcUniqueID ?? cd.UniqueID))).AbsoluteUri
                : "";
            // NeedSigningAlways always shows the signature block. Otherwise NeedSinging must be
            // on, and the order or its customer must need signing.
            bool signature = NeedSigningAlways || (NeedSinging && (order.NeedSigning || (order.Customer != null && order.Customer.NeedSigning)));
            // The branch is shown by name, or by its BranchID number when BranchList lacks it.
            Branch branch = BranchList == null ? null : BranchList.FirstOrDefault(b => b.ID == BranchID);
            // A ToBranch above zero whose branch is listed prints that branch's name in place of
            // the address. A null, zero or unlisted ToBranch keeps cd.Address.
            Branch toBranch = (BranchList == null || !(cd.ToBranch > 0)) ? null : BranchList.FirstOrDefault(b => b.ID == cd.ToBranch);
            // A placeholder missing from a template is simply not replaced. The DISPLAY_ values
            // are CSS that hides a block, and {QUANTITY} is empty when DisplayQuanity is off.
            return template.
                Replace("{COMPANY_NAME}", EncodeField(CompanyName, zebra)).
                Replace("{TAX_ID}", EncodeField(TaxID, zebra)).
                Replace("{BRANCH}", EncodeField(branch != null ? branch.Name : BranchID.ToString(), zebra)).
                Replace("{ORDER_ID}", order.ID.ToString()).
                Replace("{ALTERNATE_ID}", EncodeField(order.AlternateID, zebra)).
                Replace("{DATE}", order.Sent.ToString("dd/MM/yy HH:mm")).
                Replace("{CUSTOMER}", EncodeField(order.AltClient, zebra)).
                Replace("{OWNER}", EncodeField(order.OrderData != null ? order.OrderData.Owner : "", zebra)).
                Replace("{PROJECT}", EncodeField(order.OrderData != null ? order.OrderData.Project : "", zebra)).
                Replace("{RECEIVER}", EncodeField(cd.Client != null ? cd.Client.ClientName : cd.Receiver, zebra)).
                Replace("{ADDRESS}", EncodeField(toBranch != null ? toBranch.Name : cd.Address, zebra)).
                Replace("{QUANTITY}", DisplayQuanity ? EncodeField(cd.Quantity, zebra) : "").
                Replace("{DELIVERY_ID}", deliveryID).
                Replace("{BARCODE_IMG}", barcode).
                Replace("{QR_IMG}", qrCode).
                Replace("{DISPLAY_QUANTITY}", DisplayQuanity ? "" : "display: none").
                Replace("{DISPLAY_QR}", qrCode != "" ? "" : "display: none").
                Replace("{DISPLAY_SIGNATURE}", signature ? "" : "display: none");
        }

        private string EncodeField(string value, bool zebra)
        {
            // Zebra text is written as it is. HTML output is encoded so that names containing < or
            // & print as text.
            return zebra ? value : System.Net.WebUtility.HtmlEncode(value);
        }

        private void MarkPrinted(Order order)
        {
            // Saved at once, and the buttons are disabled because the save leaves no pending
            // edits.
            order.IsPrinted = true;
            DataProvider.Save();
            EnableButtons(false);
        }

        private void printerHelperWebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Navigations with no print pending are ignored.
            if (printedOrder == null)
            {
                return;
            }
            // The printer dialog appears only on the first print, and only when ShowPrinterSetup
            // is set.
            WayBillControl.PrintDocument(printerHelperWebBrowser, ShowPrinterSetup && checkPrint);
            checkPrint = false;
            MarkPrinted(printedOrder);
            printedOrder = null;
        }

        #endregion

        #region Scanning and Brivevio

        private string[] ScannedFiles(Order order)
        {
            // Matches files in ScanPath whose name is the order number followed by a non-digit.
            // For order 123, "123.pdf" and "123_a.pdf" match but "1234.pdf" does not. An unset or
            // missing folder gives no files.
            return (!String.IsNullOrEmpty(ScanPath) && Directory.Exists(ScanPath))
                ? Directory.GetFiles(ScanPath, order.ID + "*").Where(f => Regex.IsMatch(Path.GetFileName(f), "^" + order.ID + @"\D")).ToArray()
                : new string[0];
        }

        /// <summary>Shows the orders whose customer's comments hold the given text, or that came with an alternate number.</summary>
        private void scanningButton_Click(object sender, RoutedEventArgs e)
        {
            string text = scanningTextBox.Text.Trim();
            if (text.Length == 0)
            {
                MessageBox.Show("Enter the customer comment that marks the orders to scan.");
                return;
            }
            CommonFilterConditions conditions = CurrentConditions(text);
            // Uses the same dates and branches as the list, plus the text as a filter on user
            // comments.
            IEnumerable<Order> orders = DataProvider.GetRange<Order>(conditions, null);

            StringBuilder html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Orders for scanning</title></head><body>");
            html.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\"><tr><th>Order</th><th>Alt. ID</th><th>Sent</th><th>Client</th><th>Scanned</th></tr>");
            foreach (Order order in orders)
            {
                // Text fields are HTML-encoded, and "Yes" marks orders with at least one scanned
                // file.
                html.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2:dd/MM/yy HH:mm}</td><td>{3}</td><td>{4}</td></tr>",
                    order.ID, System.Net.WebUtility.HtmlEncode(order.AlternateID), order.Sent,
                    System.Net.WebUtility.HtmlEncode(order.AltClient), ScannedFiles(order).Length > 0 ? "Yes" : "");
            }
            html.Append("</table></body></html>");

            new OrdersForScanningWindow
            {
                // The report window is owned by this control's window and shown modally.
                Owner = Window.GetWindow(this),
                DateRange = conditions.StartDate.ToString("dd/MM/yy") + " - " + conditions.EndDate.ToString("dd/MM/yy"),
                Html = html.ToString()
            }.ShowDialog();
        }

        /// <summary>Uploads the order's scanned notes to Brivevio.</summary>
        private void brivevioButton_Click(object sender, RoutedEventArgs e)
        {
            Order order = SelectedOrder;
            if (order == null)
            {
                return;
            }
            string[] files = ScannedFiles(order);
            if (files.Length == 0)
            {
                MessageBox.Show("No scanned files of order " + order.ID + " in " + ScanPath + ".");
                return;
            }
            try
            {
                // A new SOAP client built from BrivevioProxy as its address, with a default
                // BasicHttpBinding.
                ServiceSoapClient client = new ServiceSoapClient(new BasicHttpBinding(), new EndpointAddress(BrivevioProxy));
                foreach (string file in files)
                {
                    // Each file is sent whole under its file name. A failure stops the remaining
                    // files and shows the error, while files already sent stay sent.
                    client.SaveFile(BrivevioLogin, BrivevioPassword, Path.GetFileName(file), File.ReadAllBytes(file));
                }
                client.Close();
                MessageBox.Show(files.Length + " file(s) of order " + order.ID + " sent to Brivevio.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Brivevio upload failed: " + ex.Message);
            }
        }

        #endregion
    }
}
