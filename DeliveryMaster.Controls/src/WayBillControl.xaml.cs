/*
 * Drives a WPF editor for waybills, with a tree of waybills beside a grid of call deliveries, all
 * read and saved through the inherited DataProvider. Selecting a waybill does one of two things. A
 * saved waybill shows its own deliveries. A new one (ID 0) loads recent candidate deliveries and
 * builds barcode lookup tables so scans can attach them. Two mode flags, isAddingNewWayBill and
 * addingWayBillsAlt, gate the refresh timer, Refresh and grid deletions; accept, reject and
 * SetVisualBack clear them. Apply and accept save and raise WayBillChanged, and printing fills
 * HTML templates and sends them to Chrome, an embedded browser or a Zebra text file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using DeliveryMaster.DataModel;
using System.Data;
using System.ComponentModel;
using System.Windows.Data;
using System.Media;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Collections.Specialized;
using Path = System.IO.Path;
using System.Windows.Threading;
using System.Threading;
using System.Diagnostics;

namespace DeliveryMaster.Controls
{
    public partial class WayBillControl : FramedControlBase, IRefreshable
    {
        /// <summary>
        /// Holds a barcode string and raises PropertyChanged named Barcode only when the stored
        /// value actually changes, so assigning the same string twice notifies once.
        /// </summary>
        internal class BarcodeListener : INotifyPropertyChanged
        {
            private string barcode;
            public string Barcode
            {
                get { return barcode; }
                set
                {
                    if (barcode != value)
                    {
                        barcode = value;
                        // The null check skips raising the event when nothing has subscribed.
                        if (PropertyChanged != null)
                            PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Barcode"));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// Wires the load, courier Enter-key and data-context handlers, seeds both date pickers
        /// with today, and starts a timer that keeps the delivery grid in step with the selected
        /// waybill.
        /// </summary>
        public WayBillControl() : base()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(WayBillControl_Loaded);
            // The start picker gets the current time while the end picker gets midnight; Refresh
            // later uses the start date's Date and stretches the end to 23:59:59, so both still
            // cover the whole of today.
            this.startDatePicker.SelectedDate = DateTime.Now;
            this.endDatePicker.SelectedDate = DateTime.Now.Date;
            this.wayBillCourierTextBox.KeyDown += new KeyEventHandler(wayBillCourierTextBox_KeyDown);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(WayBillControl_DataContextChanged);

            DispatcherTimer autoRefreshTimer = new DispatcherTimer();
            // Every 30 seconds the grid source is rebuilt from the selected waybill's
            // CallDeliveries, picking up changes made to that list since the last rebuild.
            autoRefreshTimer.Interval = new TimeSpan(0, 0, 30);
            autoRefreshTimer.Tick += new EventHandler((o, ea) =>
            {
                // Skipped while a new waybill is being built, while extra deliveries are being
                // added, or while a grid cell is in edit mode, because in those states the grid
                // shows candidate deliveries or an unfinished edit that this rebuild would
                // replace.
                if (isAddingNewWayBill || addingWayBillsAlt || DataGridIsInEditModeTracker.GetIsInEditMode(callDeliveryDataGrid))
                    return;

                WayBill selWayBill = null;
                if (wayBillTreeView.SelectedItem != null)
                    selWayBill = wayBillTreeView.SelectedItem as WayBill;
                if (selWayBill != null)
                    callDeliveryDataGrid.ItemsSource = ToObservableCollectionWithEvent(selWayBill.CallDeliveries);
            });

            autoRefreshTimer.Start();
        }

        /// <summary>
        /// Both templates start empty and are read from embedded resources on the first print, then
        /// reused; the variant chosen by UseAdvancedZebraPrinting at that first print is the one
        /// kept.
        /// </summary>
        private string htmlTemplate = "";
        private string rowTemplate = "";
        /// <summary>
        /// Stays true only until the first browser print, so the printer dialog requested by
        /// ShowPrinterSetup can appear at most once per control.
        /// </summary>
        private bool checkPrint = true;

        private void WayBillControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// On Enter with a courier chosen, enabling and focusing Start is posted through the
        /// dispatcher so it runs after the current key handling has finished.
        /// </summary>
        void wayBillCourierTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && wayBillCourierTextBox.SelectedItem != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.startButton.IsEnabled = true;
                    this.startButton.Focus();
                    FocusManager.SetFocusedElement((DependencyObject)this, (IInputElement)this.startButton);
                }));
            }
        }

        /// <summary>
        /// Looks a scanned code up in the indexes built by PopulateIndexes and, on a hit, attaches
        /// that delivery to the waybill shown in the info tab. It runs on a worker thread from
        /// barCodeTextBox_KeyDown or on the UI thread from barcodeButton_Click, so all control and
        /// DataProvider work is posted through the dispatcher at Render priority. Accept is
        /// disabled for the lookup and re-enabled on both a hit and a miss.
        /// </summary>
        private void SearchBarcode(string barcode)
        {
            CallDelivery cd;

            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.acceptButton.IsEnabled = false;
                }), System.Windows.Threading.DispatcherPriority.Render);

            // Index keys are eight-digit zero-padded strings, so a seven-character scan such as
            // 1234567 becomes 01234567; only a single zero is ever added.
            if (barcode.Length < 8)
                barcode = "0" + barcode;
            
            // The indexes are tried in order SrcUniqueID, UniqueID, then deliveryIDIdx, and the
            // first hit wins; TryGetValue leaves cd null on a miss.
            bool found =
                srcUniqueIDIdx.TryGetValue(barcode, out cd) ||
                uniqueIDIdx.TryGetValue(barcode, out cd) ||
                deliveryIDIdx.TryGetValue(barcode, out cd);

            // Example: a twelve-character scan 123456789012 keeps its first two and last six
            // characters, giving 12789012, which is looked up again in the same order.
            if (!found && barcode.Length > 8)
            {
                // fallback to old method of scanning barcode - try parsing it as waybillid + callid in waybill
                barcode = barcode.Substring(0, 2) + barcode.Substring(barcode.Length - 6, 6);
                found =
                    srcUniqueIDIdx.TryGetValue(barcode, out cd) ||
                    uniqueIDIdx.TryGetValue(barcode, out cd) ||
                    deliveryIDIdx.TryGetValue(barcode, out cd);
            }

            if (found)
            {
                // During the add-extra mode the hit is recorded so resetButton_Click can take it
                // back off the waybill.
                if (addingWayBillsAlt)
                {
                    addedCallDeliveries.Add(cd);
                }

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DataProvider.AddTo<WayBill, CallDelivery>(this.wayBillInfoTabItem.DataContext as WayBill, cd);
                    callDeliveryDataGrid.ScrollIntoView(cd);
                    // A delivery whose SrcUniqueID differs from its UniqueID and that belongs to
                    // an order gets that order flagged as printed and always shown, and the change
                    // is saved straight away.
                    if (cd.SrcUniqueID != null && cd.SrcUniqueID != cd.UniqueID)
                    {
                        if (cd.OrderID != null)
                        {
                            cd.Order.IsPrinted = true;
                            cd.Order.ShowAlways = true;
                            DataProvider.Save();
                        }
                    }

                    // UpdateCounter rewrites the count only for a waybill not yet saved, which is
                    // the case while a new waybill is being scanned.
                    UpdateCounter(this.wayBillInfoTabItem.DataContext as WayBill);
                    this.acceptButton.IsEnabled = true;
                    // Exclamation signals a hit and Beep a miss, each only when EnableSounds is
                    // true.
                    if (EnableSounds) SystemSounds.Exclamation.Play();
                }), System.Windows.Threading.DispatcherPriority.Render);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.acceptButton.IsEnabled = true;
                    if (EnableSounds) SystemSounds.Beep.Play();
                }), System.Windows.Threading.DispatcherPriority.Render);
            }
        }

        // Convert IEnumerable to ObservableCollection with reassing to CollectionChanged event
        private ObservableCollection<CallDelivery> ToObservableCollectionWithEvent(IEnumerable<CallDelivery> input)
        {
            // The new collection holds its own copy of the input items, so removing a row from the
            // grid changes this collection and reaches cds_CollectionChanged without touching the
            // list it was built from.
            var ret = new ObservableCollection<CallDelivery>(input);
            ret.CollectionChanged += new NotifyCollectionChangedEventHandler(cds_CollectionChanged);

            return ret;
        }

        // Listener of call delivery collection delete action (for example from catching delete key)
        private void cds_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs synchronously on every change to the grid's collection, so the exceptions
            // thrown here propagate back to whatever changed it, such as the grid's delete
            // command. It rejects completed waybills and both editing modes, asks for confirmation
            // once, and on Remove detaches the removed deliveries and deletes the waybill when its
            // last one goes.
            bool removeLast = false;
            // Reads the waybill selected in the tree; any change to a completed waybill's list is
            // rejected.
            if ((wayBillTreeView.SelectedItem as WayBill).Complete)
            {
                throw new Exception("You cannot modify completed waybill!");
            }
            if (this.isAddingNewWayBill || this.addingWayBillsAlt)
            {
                throw new Exception("You cannot delete CallDeliveries when changing waybill!");
            }

            // The OK/Cancel prompt appears only for the first change; nothing in this file clears
            // wasFirstQuestion, so later removals go ahead without asking.
            if (!wasFirstQuestion)
            {
                if (MessageBox.Show(LocalizationHelper.Instance["ProceedMsg"], LocalizationHelper.Instance["Question"], MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                {
                    throw new Exception("Calldelivery remove cancelled by user");
                }
                wasFirstQuestion = true;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Removed deliveries get WayBillID set to null; because the grid holds a copy, the
                // removal alone does not alter WayBill.CallDeliveries.
                e.OldItems.OfType<CallDelivery>().ToList().ForEach((cd) =>
                {
                    cd.WayBillID = null;
                });
                // Detect if deleted calldelivery is lastone
                if ((sender as ObservableCollection<CallDelivery>).Count == 0)
                {
                    // An empty collection means the waybill would have no deliveries, so a second
                    // confirmation is asked before the waybill itself is deleted.
                    if (
                        MessageBox.Show(
                            LocalizationHelper.Instance["LastDeliveryDeleteFromWayBillMsg"] + "\r\n" + LocalizationHelper.Instance["ProceedMsg"],
                            LocalizationHelper.Instance["Question"], MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Cancel)
                    {
                        throw new Exception("Waybill remove cancelled by user");
                    }
                    removeLast = true;
                }
                if (removeLast)
                {
                    DataProvider.Delete<WayBill>((wayBillTreeView.SelectedItem as WayBill));
                }
                // Save runs whether or not the waybill was deleted, then Apply commits grid edits,
                // resets the buttons and raises WayBillChanged.
                DataProvider.Save();
                Apply();
            }
        }

        /// <summary>
        /// Shows the delivery count only for a waybill with ID 0 or below, and 0 when given null;
        /// for a saved waybill the text is left as it was, and DisplayButtons(false) hides the
        /// counter there anyway.
        /// </summary>
        private void UpdateCounter(WayBill wb)
        {
            if (wb != null && wb.ID <= 0)
            {
                this.countTextBlock.Text = wb.CallDeliveries.Count.ToString();
            } else if (wb == null)
            {
                this.countTextBlock.Text = "0";
            }
        }

        #region Private members

        /// <summary>
        /// Barcode lookups keyed by eight-digit strings, rebuilt by PopulateIndexes whenever
        /// candidate deliveries are loaded; they stay null until the first such load.
        /// </summary>
        private Dictionary<string, CallDelivery> srcUniqueIDIdx = null;
        private Dictionary<string, CallDelivery> uniqueIDIdx = null;
        private Dictionary<string, CallDelivery> deliveryIDIdx = null;
        /// <summary>
        /// Backs TrackingEnabled, which decides how the complete check box is guarded: through
        /// SecuredAction when off, by locking the box once checked when on.
        /// </summary>
        private bool trackingEnabled = false;
        private BarcodeListener barcodeListener = null;
        /// <summary>
        /// Deliveries attached during the add-extra mode, kept so Reset can detach them; created on
        /// first entry to that mode and cleared on each entry.
        /// </summary>
        private List<CallDelivery> addedCallDeliveries = null;
        private bool wasFirstQuestion = false;
        /// <summary>
        /// Set for the duration of Apply so property changes caused by committing and saving do not
        /// re-enable apply/reset through cd_PropertyChanged.
        /// </summary>
        private bool onApply = false;
        /// <summary>
        /// True from AddWayBill until accept or reject; it blocks a second new waybill, Refresh,
        /// the timer's rebuild and grid deletions.
        /// </summary>
        private bool isAddingNewWayBill = false;
        /// <summary>
        /// True while extra deliveries are being added to a saved waybill; only SetVisualBack
        /// clears it.
        /// </summary>
        private bool addingWayBillsAlt = false;

        /// <summary>
        /// Fill auxiliary directory for fast searching call deliveries using
        /// call delivery barcodes as keys.
        /// </summary>
        /// <param name="callDeliveries">Enumeration of call deliveries to index</param>
        private void PopulateIndexes(IEnumerable<CallDelivery> callDeliveries)
        {
            // Existing dictionaries are cleared rather than replaced, so each lookup sees only the
            // most recent candidate set.
            if (srcUniqueIDIdx == null)
            {
                srcUniqueIDIdx = new Dictionary<string, CallDelivery>();
            }
            else
            {
                srcUniqueIDIdx.Clear();
            }
            if (uniqueIDIdx == null)
            {
                uniqueIDIdx = new Dictionary<string, CallDelivery>();
            }
            else
            {
                uniqueIDIdx.Clear();
            }
            if (deliveryIDIdx == null)
            {
                deliveryIDIdx = new Dictionary<string, CallDelivery>();
            }
            else
            {
                deliveryIDIdx.Clear();
            }
            foreach (CallDelivery cd in callDeliveries)
            {
                // Example: UniqueID 4521 gives key 00004521. deliveryIDIdx receives every delivery
                // under its UniqueID key, while uniqueIDIdx below takes the same key only when
                // UniqueID is not null.
                string barcode = String.Format("{0:D8}", cd.UniqueID);
                // The indexer assigns rather than adds, so a later delivery with a duplicate key
                // replaces the earlier one instead of throwing.
                deliveryIDIdx[barcode] = cd;
                if (cd.SrcUniqueID != null)
                {
                    // Source IDs get their own index, which SearchBarcode checks first, so a code
                    // matching one delivery's SrcUniqueID wins over another's UniqueID.
                    barcode = String.Format("{0:D8}", cd.SrcUniqueID);
                    srcUniqueIDIdx[barcode] = cd;
                }
                if (cd.UniqueID != null)
                {
                    barcode = String.Format("{0:D8}", cd.UniqueID);
                    uniqueIDIdx[barcode] = cd;
                }
            }
        }

        /// <summary>
        /// Enable or disable apply/reset buttons
        /// </summary>
        /// <param name="enable">true - enable buttons, false - disable buttons</param>
        private void EnableButtons(bool enable)
        {
            applyButton.IsEnabled = resetButton.IsEnabled = enable;
        }

        /// <summary>
        /// Hide unnecessary buttons when not in edit mode
        /// or display all buttons when ready for edit (from refresh button -> edit form)
        /// </summary>
        /// <param name="isNewWayBill">Flag - if waybill is already in database - false, other case true</param>
        private void DisplayButtons(bool isNewWayBill)
        {
            // For a new waybill this shows the start/accept/reject flow, barcode entry and counter
            // and hides apply/reset, delete and add-extra; the else branch reverses that for a
            // saved waybill.
            if (isNewWayBill)
            {
                this.resetButton.Visibility = this.applyButton.Visibility = Visibility.Hidden;
                this.rejectButton.Visibility = this.startButton.Visibility = this.acceptButton.Visibility = Visibility.Visible;
                this.printButton.IsEnabled = false;
                this.barcodeButton.Visibility = Visibility.Visible;
                this.barCodeTextBox.Visibility = Visibility.Visible;
                // With tracking on, the selection handler sets the box from the waybill's Complete
                // flag instead, so here it is only touched when tracking is off.
                if (!this.TrackingEnabled)
                {
                    completeCheckBox.IsEnabled = false;
                }
                this.refreshButton.IsEnabled = false;
                this.addCallDeliveryAltButton.Visibility = Visibility.Collapsed;
                this.deleteButton.Visibility = Visibility.Collapsed;
                this.countTextBlock.Visibility = Visibility.Visible;
                this.countLabelTextBlock.Visibility = Visibility.Visible;
            }
            else
            {
                this.resetButton.Visibility = this.applyButton.Visibility = Visibility.Visible;
                this.rejectButton.Visibility = this.startButton.Visibility = this.acceptButton.Visibility = Visibility.Hidden;
                this.printButton.IsEnabled = true;
                this.barcodeButton.Visibility = Visibility.Collapsed;
                this.barCodeTextBox.Visibility = Visibility.Collapsed;
                if (!this.TrackingEnabled)
                {
                    completeCheckBox.IsEnabled = true;
                }
                this.refreshButton.IsEnabled = true;
                this.addCallDeliveryAltButton.Visibility = Visibility.Visible;
                this.countTextBlock.Visibility = Visibility.Collapsed;
                this.countLabelTextBlock.Visibility = Visibility.Collapsed;
                this.deleteButton.Visibility = Visibility.Visible;
            }
        }

        #endregion

        protected override void SetFrameWidth(double newValue)
        {
            // Applies a width handed in from the base class to the frame column as a fixed pixel
            // size.
            frameColumnDefinition.Width = new GridLength(newValue, GridUnitType.Pixel);
        }

        

        #region Events / Delegates
        
        /// <summary>
        /// SecuredAction lets the host approve interacting with a checked complete box when
        /// tracking is off; WayBillChanged reports a waybill ID after accept, apply or delete.
        /// </summary>
        public event SecuredActionDelegate SecuredAction;
        public event WayBillChangedDelegate WayBillChanged;

        #endregion

        #region Properties

        /// <summary>
        /// ClientURL and SecurityToken are used in this file only to build the delivery path
        /// address in viewPathButton_Click.
        /// </summary>
        public string ClientURL { get; set; }

        public string SecurityToken { get; set; }

        /// <summary>
        /// Requests the printer dialog on browser printing, honoured only on the first print
        /// because checkPrint is cleared afterwards.
        /// </summary>
        public bool ShowPrinterSetup { get; set; }

        /// <summary>
        /// AddName and AddSignature show or hide the name and signature blocks by replacing the
        /// DISPLAY placeholders with empty text or display: none, in both the page and each row.
        /// </summary>
        public bool AddName { get; set; }
        public bool AddSignature { get; set; }
        /// <summary>
        /// Selects the template variants with suffix 1 and sends output to a notepad-printed text
        /// file instead of the browser.
        /// </summary>
        public bool UseAdvancedZebraPrinting { get; set; }

        /// <summary>
        /// When set, printing goes through ChromePrintingProvider ahead of both the browser and
        /// Zebra routes.
        /// </summary>
        public bool ChromePrinting { get; set; }

        /// <summary>
        /// Registered with a default of false, so sounds stay off unless a binding or caller turns
        /// them on.
        /// </summary>
        public static readonly DependencyProperty EnableSoundsProperty =
            DependencyProperty.Register("EnableSounds", typeof(bool), typeof(WayBillControl), new PropertyMetadata(false));

        public bool EnableSounds
        {
            get { return (bool)GetValue(EnableSoundsProperty); }
            set { SetValue(EnableSoundsProperty, value); }
        }

        public bool TrackingEnabled
        {
            get
            {
                return trackingEnabled;
            }
            set
            {
                trackingEnabled = value;
            }
        }

        #endregion

        // Private methods

        private void WayBillControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the waybill search box once DataProvider is available; otherwise the box stays
            // empty until Refresh runs.
            if (DataProvider != null)
            {
                UpdateSearchTextBoxContext();
            }
        }

        /// <summary>
        /// A saved waybill (ID not 0) shows its own deliveries sorted by SortOrder; a new one (ID
        /// 0) shows recent candidate deliveries and rebuilds the barcode indexes for them.
        /// </summary>
        private void wayBillTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue != null)
            {
                this.wayBillInfoTabItemContainer.IsEnabled = true;
                WayBill cwb = e.NewValue as WayBill;
                // Removing before adding leaves one handler per waybill however often it is
                // selected, since delegates for the same method and target compare equal.
                cwb.PropertyChanged -= new PropertyChangedEventHandler(selectedWayBill_PropertyChanged);
                cwb.PropertyChanged += new PropertyChangedEventHandler(selectedWayBill_PropertyChanged);

                if (cwb.ID != 0)
                {
                    DisplayButtons(false);
                    callDeliveryDataGrid.ItemsSource = ToObservableCollectionWithEvent(
                        (e.NewValue as WayBill).CallDeliveries.OrderBy((cd) => cd.SortOrder)
                    );
                    foreach (CallDelivery cd in (e.NewValue as WayBill).CallDeliveries)
                    {
                        cd.PropertyChanged -= new PropertyChangedEventHandler(cd_PropertyChanged);
                        cd.PropertyChanged += new PropertyChangedEventHandler(cd_PropertyChanged);
                    }
                    EnableButtons(false);
                }
                else
                {
                    DisplayButtons(true);
                    // The window starts at the earlier of the start date and three days ago: with
                    // the picker on today it reaches back three days, with the picker ten days
                    // back it reaches ten.
                    DateTime checkDate = startDatePicker.SelectedDate.HasValue && startDatePicker.SelectedDate.Value < DateTime.Now.AddDays(-3) ? startDatePicker.SelectedDate.Value : DateTime.Now.AddDays(-3);
                    // Every delivery from that time on is offered, filtered only by CallTime;
                    // checking a row attaches it to the waybill.
                    IEnumerable<CallDelivery> cds = DataProvider.GetList<CallDelivery>().Where((c) => c.CallTime >= checkDate);
                    PopulateIndexes(cds);
                    callDeliveryDataGrid.ItemsSource = ToObservableCollectionWithEvent(cds);
                }
                // A completed waybill cannot take extra deliveries, and with tracking on its
                // complete box is locked as well.
                if (cwb.Complete)
                {
                    addCallDeliveryAltButton.IsEnabled = false;
                    if (TrackingEnabled)
                    {
                        completeCheckBox.IsEnabled = false;
                    }
                } else
                {
                    addCallDeliveryAltButton.IsEnabled = true;
                    if (TrackingEnabled)
                    {
                        completeCheckBox.IsEnabled = true;
                    }
                }
                PatchResetSetCourierInputFocus();
                // The info tab's bindings, SearchBarcode and PrintWayBill all read the current
                // waybill from this DataContext.
                this.wayBillInfoTabItem.DataContext = e.NewValue;
            }
            else
            {
                this.wayBillInfoTabItemContainer.IsEnabled = false;
            }
        }

        /// <summary>
        /// Any delivery property change outside Apply enables apply/reset so the user can save or
        /// discard it.
        /// </summary>
        private void cd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.onApply) return;
            EnableButtons(true);

            // Picking a destination branch stamps SrcUniqueID from UniqueID when it was empty, so
            // the delivery is later found through srcUniqueIDIdx; while building a new waybill,
            // focus then returns to the barcode box for the next scan.
            if (e.PropertyName == "ToBranch")
            {
                if ((sender as CallDelivery).SrcUniqueID == null)
                {
                    (sender as CallDelivery).SrcUniqueID = (sender as CallDelivery).UniqueID;
                }

                if (this.isAddingNewWayBill)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FocusManager.SetFocusedElement((DependencyObject)this, (IInputElement)this.barCodeTextBox);
                        Keyboard.Focus(this.barCodeTextBox);
                    }));
                }
            }
        }

        /// <summary>
        /// Any waybill change enables apply/reset; toggling Complete stamps the current time as
        /// BackTime on each delivery, and choosing a courier enables Start.
        /// </summary>
        private void selectedWayBill_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EnableButtons(true);

            if (e.PropertyName == "Complete")
            {
                (sender as WayBill).CallDeliveries.ToList().ForEach((cd) =>
                {
                    cd.BackTime = DateTime.Now;
                });
            }

            if (e.PropertyName == "CourierID")
            {
                this.startButton.IsEnabled = true;
            }
        }

        #region WayBill changing methods

        /// <summary>
        /// Only the AddWayBill action is handled; any other tag does nothing.
        /// </summary>
        private void PerformUserAction(string action)
        {
            // Action description
            if (action == "AddWayBill")
            {
                // Do not allow multiple new waybills
                if (isAddingNewWayBill)
                {
                    MessageBox.Show(LocalizationHelper.Instance["HasNewWaybillMsg"]);
                    return;
                }

                // Selecting the tree's last container reaches the newly added waybill there, which
                // runs wayBillTreeView_SelectedItemChanged with ID 0.
                DataProvider.Add<WayBill>();

                ((wayBillTreeView.ItemContainerGenerator.ContainerFromIndex(this.wayBillTreeView.Items.Count - 1)) as TreeViewItem).IsSelected = true;
                // Start stays off until a courier is chosen and the grid stays disabled until
                // Start is pressed, so no delivery can be checked before a courier is set.
                this.startButton.IsEnabled = false;
                this.rejectButton.IsEnabled = true;
                this.acceptButton.IsEnabled = false;
                this.callDeliveryDataGrid.IsEnabled = false;
                isAddingNewWayBill = true;
                UpdateCounter(null);
                PatchResetSetCourierInputFocus();
            }
        }

        /// <summary>
        /// Moves logical focus to the tree, resets the courier box's focus state, then moves focus
        /// back to the courier box so it re-enters focus from scratch.
        /// </summary>
        private void PatchResetSetCourierInputFocus()
        {
            FocusManager.SetFocusedElement((DependencyObject)this, (IInputElement)this.wayBillTreeView);
            wayBillCourierTextBox.ResetFocusState();
            FocusManager.SetFocusedElement((DependencyObject)this, (IInputElement)this.wayBillCourierTextBox);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag carries the action name, such as AddWayBill.
            PerformUserAction((sender as MenuItem).Tag.ToString());
        }

        #endregion

        private void performDateSearchButton_Click(object sender, RoutedEventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Copies the waybills in this control's DataContext into a new collection for the search
        /// box, so later changes to that list are seen only after this runs again.
        /// </summary>
        private void UpdateSearchTextBoxContext()
        {
            ObservableCollection<WayBill> oc = new ObservableCollection<WayBill>();
            ((this.DataContext as IEnumerable).OfType<WayBill>()).ToList().ForEach((c) => oc.Add(c));
            this.searchTextBox.ItemsSource = oc;
        }

        #region Additional calldelivery windows events

        /// <summary>
        /// Leaves the add-extra mode: hides barcode entry, shows print, and puts the waybill's own
        /// deliveries back in the grid with change handlers re-hooked. It does nothing unless
        /// addingWayBillsAlt is set.
        /// </summary>
        private void SetVisualBack()
        {
            // Allow additonal call deliveries
            if (addingWayBillsAlt)
            {
                addCallDeliveryAltButton.IsEnabled = true;
                barcodeButton.Visibility = Visibility.Collapsed;
                barCodeTextBox.Visibility = Visibility.Collapsed;
                printButton.Visibility = Visibility.Visible;

                addingWayBillsAlt = false;

                callDeliveryDataGrid.ItemsSource = ToObservableCollectionWithEvent(((wayBillTreeView.SelectedItem as WayBill).CallDeliveries).OrderBy((cd) => cd.SortOrder));
                foreach (CallDelivery cd in (wayBillTreeView.SelectedItem as WayBill).CallDeliveries)
                {
                    cd.PropertyChanged -= new PropertyChangedEventHandler(cd_PropertyChanged);
                    cd.PropertyChanged += new PropertyChangedEventHandler(cd_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Lets the host trigger acceptance, but only while the accept button is visible, which
        /// DisplayButtons allows for a new waybill only.
        /// </summary>
        public void Accept()
        {
            if (acceptButton.IsVisible)
            {
                acceptButton_Click(this.acceptButton, null);
            }
        }

        #endregion 

        private void Apply()
        {
            this.onApply = true;
            // Commits any pending row edit before saving; selecting row 0 and making its first
            // cell current moves the grid off whichever cell was being edited.
            this.callDeliveryDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            this.callDeliveryDataGrid.SelectedIndex = 0;
            if (this.callDeliveryDataGrid.SelectedCells.Count > 0)
            {
                this.callDeliveryDataGrid.CurrentCell = this.callDeliveryDataGrid.SelectedCells[0];
            }

            DataProvider.Save();
            WayBill cwb = wayBillTreeView.SelectedItem as WayBill;
            if (cwb != null)
            {
                // Completing copies the courier's name onto the waybill and sets State on every
                // delivery, then saves a second time.
                if (cwb.Complete)
                {
                    addCallDeliveryAltButton.IsEnabled = false;
                    cwb.CourierName = cwb.Courier.CourierName;
                    // Mark all calldeliveries in waybill as done
                    foreach (CallDelivery cd in cwb.CallDeliveries)
                    {
                        cd.State = true;
                    }
                    DataProvider.Save();
                }
                else
                {
                    addCallDeliveryAltButton.IsEnabled = true;
                }
            }
            SetVisualBack();
            // Sorting by SortOrder is reapplied through the dispatcher after SetVisualBack may
            // have swapped the grid source.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.callDeliveryDataGrid.Items.SortDescriptions.Clear();
                this.callDeliveryDataGrid.Items.SortDescriptions.Add(new SortDescription("SortOrder", ListSortDirection.Ascending));
                this.callDeliveryDataGrid.Items.Refresh();
            }));
            EnableButtons(false);
            this.onApply = false;

            // Invoke parent window event about WayBillChanged
            if (WayBillChanged != null && cwb != null)
            {
                WayBillChanged.Invoke(this, new WayBillChangedEventArgs() { WayBillID = cwb.ID });
            }
        }

        /// <summary>
        /// Save user changes
        /// </summary>
        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            Apply();
        }

        /// <summary>
        /// Dicard user changes
        /// </summary>
        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            // Deliveries attached during the add-extra mode are detached first, then the mode is
            // left and DataProvider.Cancel is asked to undo the waybill's remaining edits.
            if (addedCallDeliveries != null && addedCallDeliveries.Count > 0)
            {
                // Discard all call deliveries added to waybill
                addedCallDeliveries.ForEach((cd) => DataProvider.DeleteFrom<WayBill, CallDelivery>(wayBillTreeView.SelectedItem as WayBill, cd));
                addedCallDeliveries.Clear();
            }
            SetVisualBack();
            DataProvider.Cancel<WayBill>(wayBillTreeView.SelectedItem as WayBill);

            EnableButtons(false);
            callDeliveryDataGrid.IsEnabled = true;
        }

        private void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshFilter();
        }

        private void TabStepElement_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void TabStepElement_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {

        }

        #region Calldelivery checking/unchecking methods

        /// <summary>
        /// Checking a grid row attaches its delivery to the selected waybill; in add-extra mode it
        /// is also recorded for Reset.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CallDelivery cds = (sender as CheckBox).DataContext as CallDelivery;

            if (addingWayBillsAlt)
            {
                addedCallDeliveries.Add(cds);
            }
            DataProvider.AddTo<WayBill, CallDelivery>(wayBillTreeView.SelectedItem as WayBill, cds);
            UpdateCounter(wayBillTreeView.SelectedItem as WayBill);
        }

        /// <summary>
        /// Mirrors CheckBox_Checked: the delivery is detached and dropped from the add-extra
        /// record.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CallDelivery cds = (sender as CheckBox).DataContext as CallDelivery;

            if (addingWayBillsAlt)
            {
                addedCallDeliveries.Remove(cds);
            }
            DataProvider.DeleteFrom<WayBill, CallDelivery>(wayBillTreeView.SelectedItem as WayBill, cds);
            UpdateCounter(wayBillTreeView.SelectedItem as WayBill);
        }

        #endregion

        #region AutoCompleteBox events

        private void searchTextBox_ApplyFilter(object sender, RoutedEventArgs e)
        {
            ApplyFilter();
        }

        private void searchTextBox_RefreshFilter(object sender, RoutedEventArgs e)
        {
            RefreshFilter();
        }

        /// <summary>
        /// Prefix match ignoring case: typing 12 matches UniqueID 1234 but not 3124.
        /// </summary>
        bool searchTextBox_PerformSearch(object o, PerformSearchEventArgs e)
        {
            return (e.Data as WayBill).UniqueID.ToString().IndexOf((o as AutoCompleteTextBox).Text, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        bool wayBillCourierTextBox_PerformSearch(object o, PerformSearchEventArgs e)
        {
            // Offers couriers whose name starts with the typed text, ignoring case, and whose
            // Archive is anything but true.
            wayBillCourierTextBox.SetDirectSearchResults(DataProvider.GetList<Courier>().Where((c) =>
                (c.CourierName.IndexOf((o as AutoCompleteTextBox).Text, StringComparison.InvariantCultureIgnoreCase) == 0)
                && (c.Archive != true)
            ));
            return true;
        }

        #endregion

        /// <summary>
        /// After confirmation the new waybill is deleted and the first tree item selected; the grid
        /// is re-enabled even when the user cancels.
        /// </summary>
        private void rejectButton_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(LocalizationHelper.Instance["ProceedMsg"], LocalizationHelper.Instance["Confirmation"],
                MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                DataProvider.Delete<WayBill>(wayBillInfoTabItem.DataContext as WayBill);
                if (wayBillTreeView.Items.Count > 0)
                {
                    (wayBillTreeView.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem).IsSelected = true;
                }
                isAddingNewWayBill = false;
                UpdateCounter(wayBillInfoTabItem.DataContext as WayBill);
            }
            this.callDeliveryDataGrid.IsEnabled = true;
        }

        /// <summary>
        /// Requires a courier and at least one delivery; each failure shows a message and moves
        /// focus to the field that needs filling.
        /// </summary>
        private void acceptButton_Click(object sender, RoutedEventArgs e)
        { 
            WayBill acceptedWayBill = wayBillTreeView.SelectedItem as WayBill;
            if (acceptedWayBill == null)
            {
                return;
            }

            if (acceptedWayBill.Courier == null)
            {
                MessageBox.Show(LocalizationHelper.Instance["CourierNeededMsg"]);
                PatchResetSetCourierInputFocus();
                return;
            }
            if (acceptedWayBill.CallDeliveries == null || acceptedWayBill.CallDeliveries.Count == 0)
            {
                MessageBox.Show(LocalizationHelper.Instance["CallDeliveryNeededMsg"]);
                FocusManager.SetFocusedElement((DependencyObject)this, (IInputElement)this.barCodeTextBox);
                Keyboard.Focus(this.barCodeTextBox);
                return;
            }

            // The courier's name is copied onto the waybill before saving.
            acceptedWayBill.CourierName = acceptedWayBill.Courier.CourierName;
            DataProvider.Save();

            DisplayButtons(false);
            callDeliveryDataGrid.ItemsSource = ToObservableCollectionWithEvent(((WayBill)(wayBillInfoTabItem.DataContext)).CallDeliveries);

            // Raise event
            if (WayBillChanged != null && (!TrackingEnabled || !acceptedWayBill.Complete))
            {
                WayBillChanged.Invoke(this, new WayBillChangedEventArgs() { WayBillID = (wayBillInfoTabItem.DataContext as WayBill).ID });
            }
            // The flag is cleared before Refresh, which refuses to run while it is set; the
            // accepted waybill is then reselected if the reloaded tree has a container for it.
            isAddingNewWayBill = false;
            Refresh();
            TreeViewItem currWayBill = wayBillTreeView.ItemContainerGenerator.ContainerFromItem(wayBillInfoTabItem.DataContext as WayBill) as TreeViewItem;
            if (currWayBill != null)
                currWayBill.IsSelected = true;
        }

        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            // Pressing Start locks itself, enables Accept and the grid, and sends focus to the
            // barcode box for scanning.
            startButton.IsEnabled = false;
            acceptButton.IsEnabled = true;
            callDeliveryDataGrid.IsEnabled = true;
            FocusManager.SetFocusedElement((DependencyObject)this, (IInputElement)this.barCodeTextBox);
            Keyboard.Focus(this.barCodeTextBox);
        }

        /// <summary>
        /// Prefixes printed waybill and delivery numbers and is passed as CurrentBranchID in
        /// Refresh.
        /// </summary>
        public int BranchID { get; set; }

        /// <summary>
        /// Service identifier handed to QueryService in PrintDocument.
        /// </summary>
        private static readonly Guid SID_SWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");

        /// <summary>
        /// COM view of the document's service provider, used by PrintDocument to ask for the
        /// IWebBrowser2 interface.
        /// </summary>
        [ComImport, Guid("6d5140c1-7436-11ce-8034-00aa006009fa"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IServiceProvider
        {
            [return: MarshalAs(UnmanagedType.IUnknown)]
            object QueryService(ref Guid guidService, ref Guid riid);
        }

        /// <summary>
        /// Loads the templates once, fills them for the waybill in the info tab, then prints
        /// through one of three routes: Chrome, the embedded browser (whose Navigated handler
        /// prints), or a Zebra text file.
        /// </summary>
        private void PrintWayBill()
        {
            if (htmlTemplate == "")
            {
                // Resource names gain the suffix 1 when UseAdvancedZebraPrinting is on.
                TextReader tr = new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/DeliveryMaster.Controls;component/WayBillReportTemplate" + (UseAdvancedZebraPrinting ? "1" : "") + ".htm")).Stream);
                htmlTemplate = tr.ReadToEnd();
                tr.Close();
            }

            if (rowTemplate == "")
            {
                TextReader rtr = new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/DeliveryMaster.Controls;component/WayBillReportRowTemplate" + (UseAdvancedZebraPrinting ? "1" : "") + ".htm")).Stream);
                rowTemplate = rtr.ReadToEnd();
                rtr.Close();
            }

            WayBill wb = wayBillInfoTabItem.DataContext as WayBill;
            // PrepareTemplate also sets StartTime to now on every delivery and saves, so each
            // print resets those times.
            string doc = PrepareTemplate(wb);

            if (ChromePrinting)
            {
                if (!ChromePrintingProvider.GetInstance().CanPrintChrome)
                {
                    MessageBox.Show("Chrome browser has not been installed!");
                    return;
                }
                // Any running Chrome is asked to close before printing with the waybill ID, 1 and
                // the filled document.
                ChromePrintingProvider.GetInstance().TryKillChrome();
                ChromePrintingProvider.GetInstance().TryPrint(wb.ID, 1, doc);
                return;
            }

            if (!UseAdvancedZebraPrinting)
            {
                // Printing happens later in printerHelperWebBrowser_Navigated, once the browser
                // has loaded the string.
                printerHelperWebBrowser.NavigateToString(doc);
            } else
            {
                // The file name joins the temp folder with the waybill ID, for example
                // WBZebra42.txt for ID 42, so reprinting the same waybill reuses the file.
                PrintOnZebra(Path.GetTempPath() + "WBZebra" + wb.ID + ".txt", doc);
            }
        }

        /// <summary>Prints a filled Zebra template as ASCII text through notepad.</summary>
        internal static void PrintOnZebra(string fileNameToPrint, string doc)
        {
            // The text is passed through PatchTextParser.ParseText and written as ASCII, replacing
            // any earlier file, then notepad is started with /P on it.
            StreamWriter fileWriter = new StreamWriter(fileNameToPrint, false, System.Text.Encoding.ASCII);
            fileWriter.Write(PatchTextParser.ParseText(doc));
            fileWriter.Close();
            Process process = new Process();
            process.StartInfo.Arguments = "/P " + fileNameToPrint;
            process.StartInfo.FileName = "notepad.exe";
            process.StartInfo.CreateNoWindow = true;
            process.Start();
        }

        /// <summary>
        /// Example: BranchID 3 and waybill ID 42 give WAYBILL_ID 3000042, the branch digits
        /// followed by six zero-padded ID digits. CreateDate is formatted dd/MM/yy HH:mm and only
        /// the courier name goes through EncodeField.
        /// </summary>
        private string PrepareTemplate(WayBill wb)
        {
            foreach (CallDelivery caldel in wb.CallDeliveries)
            {
                caldel.StartTime = DateTime.Now;
            }
            DataProvider.Save();
            return htmlTemplate.
                Replace("{WAYBILL_ID}", string.Format("{0:D}{1:D6}", BranchID, wb.ID)).
                Replace("{DATE}", wb.CreateDate.Value.ToString("dd/MM/yy HH:mm")).
                Replace("{COURIER_NAME}", EncodeField(wb.Courier.CourierName)).
                Replace("{ROWS}", PrepareRows(wb)).
                Replace("{DISPLAY_SIGNATURE}", AddSignature ? "" : "display: none").
                Replace("{DISPLAY_NAME}", AddName ? "" : "display: none");
        }

        /// <summary>
        /// Text is HTML-encoded for the Chrome and browser routes and left raw only for the Zebra
        /// route.
        /// </summary>
        private string EncodeField(string value)
        {
            return (ChromePrinting || !UseAdvancedZebraPrinting) ? System.Net.WebUtility.HtmlEncode(value) : value;
        }

        /// <summary>
        /// Rows follow SortOrder and are numbered from 1. The recipient is the client name when
        /// ClientID is set, else Receiver; the address is the destination branch's name when
        /// ToBranch is positive, else Address; ORDER_ID falls back to the localized Call text.
        /// </summary>
        private string PrepareRows(WayBill wb)
        {
            string pdfRows = "";
            IOrderedEnumerable<CallDelivery> cds = wb.CallDeliveries.OrderBy(c => c.SortOrder);
            int numberCounter = 1;
            foreach (CallDelivery cd in cds)
            {
                // Example for the second row with BranchID 3 and delivery ID 42: NUMBER 2,
                // DELIVERY_ID 30000000042 with ten padded digits, OFFSET_Y 2*30+160 = 220, while
                // the first row sits at 190.
                pdfRows += this.rowTemplate.
                    Replace("{NUMBER}", numberCounter.ToString()).
                    Replace("{RECIPIENT}", EncodeField((cd.ClientID.HasValue) ? cd.Client.ClientName : cd.Receiver)).
                    Replace("{ADDRESS}", EncodeField((cd.ToBranch.HasValue && cd.ToBranch.Value > 0) ? this.BranchList.Where((Branch b) => (b.ID == cd.ToBranch)).First().Name : cd.Address)).
                    Replace("{ORDER_ID}", (cd.OrderID != null) ? cd.OrderID.ToString() : LocalizationHelper.Instance["Call"]).
                    Replace("{DELIVERY_ID}", string.Format("{0:D}{1:D10}", BranchID, cd.ID)).
                    Replace("{DISPLAY_SIGNATURE}", AddSignature ? "" : "display: none").
                    Replace("{DISPLAY_NAME}", AddName ? "" : "display: none").
                    Replace("{OFFSET_Y}", (numberCounter*30+160).ToString());
                numberCounter++;
            }
            return pdfRows;
        }

        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            PrintWayBill();
        }

        #region Filtering

        /// <summary>
        /// Unlike the search box's prefix match, the tree filter keeps any waybill whose UniqueID
        /// contains the trimmed text anywhere, compared culture-sensitively, so 23 keeps 1234.
        /// </summary>
        protected override void ApplyFilter()
        {
            base.ApplyFilter();

            if (wayBillTreeView.Items.CanFilter)
            {
                wayBillTreeView.Items.Filter = (o) =>
                    {
                        return (o as WayBill).UniqueID.ToString().IndexOf(searchTextBox.Text.Trim()) >= 0;
                    };
            }
        }

        /// <summary>
        /// Removes the tree filter and empties the search text.
        /// </summary>
        protected override void RefreshFilter()
        {
            base.RefreshFilter();

            wayBillTreeView.Items.Filter = null;
            searchTextBox.Text = "";
        }

        #endregion

        /// <summary>
        /// Runs the lookup on the UI thread, unlike Enter in the barcode box, then clears the box
        /// for the next scan.
        /// </summary>
        private void barcodeButton_Click(object sender, RoutedEventArgs e)
        {
            string barTrimmed = barCodeTextBox.Text.Trim();
            SearchBarcode(barTrimmed);
            Keyboard.Focus(this.barCodeTextBox);
            barCodeTextBox.Text = "";
        }

        private void ToolBarImage_Click(object sender, RoutedEventArgs e)
        {
            // The action name is built from the image's SourceType, so a source type named WayBill
            // yields AddWayBill.
            PerformUserAction("Add" + (sender as ToolBarImage).SourceType.Name);
        }

        /// <summary>
        /// Prints every time the browser finishes loading a document; the printer dialog appears at
        /// most on the first print.
        /// </summary>
        private void printerHelperWebBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            PrintDocument(printerHelperWebBrowser, ShowPrinterSetup && checkPrint);
            checkPrint = false;
        }

        /// <summary>Prints the page the browser shows, asking for the printer when promptUser.</summary>
        internal static void PrintDocument(WebBrowser browser, bool promptUser)
        {
            // The document is cast to the COM service provider, asked for the IWebBrowser2 behind
            // it, and told to run its print command with or without the dialog; both optional
            // arguments are null.
            IServiceProvider serviceProvider = (IServiceProvider)browser.Document;
            Guid sidWebBrowserApp = SID_SWebBrowserApp;
            Guid IID_IWebBrowser2 = typeof(SHDocVw.IWebBrowser2).GUID;
            SHDocVw.IWebBrowser2 webBrowser = (SHDocVw.IWebBrowser2)serviceProvider.QueryService(ref sidWebBrowserApp, ref IID_IWebBrowser2);

            object o = null;
            webBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_PRINT, promptUser ? SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER : SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref o, ref o);
        }

        // Enter additonal call delivery mode
        private void addCallDeliveryAltButton_Click(object sender, RoutedEventArgs e)
        {
            // Commits edits, starts a fresh list of added deliveries, swaps print for barcode
            // entry and loads the same candidate set and indexes as for a new waybill, using the
            // same three-day checkDate rule.
            this.callDeliveryDataGrid.CommitEdit(DataGridEditingUnit.Row, true);

            if (addedCallDeliveries == null)
                addedCallDeliveries = new List<CallDelivery>();
            addedCallDeliveries.Clear();

            addingWayBillsAlt = true;
            this.EnableButtons(true);

            addCallDeliveryAltButton.IsEnabled = false;
            barCodeTextBox.Visibility = Visibility.Visible;
            barcodeButton.Visibility = Visibility.Visible;
            printButton.Visibility = Visibility.Collapsed;

            DateTime checkDate = startDatePicker.SelectedDate.HasValue && startDatePicker.SelectedDate.Value < DateTime.Now.AddDays(-3) ? startDatePicker.SelectedDate.Value : DateTime.Now.AddDays(-3);
            IEnumerable<CallDelivery> cds = DataProvider.GetList<CallDelivery>().Where((c) => c.CallTime >= checkDate);
            PopulateIndexes(cds);
            callDeliveryDataGrid.ItemsSource = ToObservableCollectionWithEvent(cds);
        }

        public void Refresh()
        {
            // Refuses to run during either editing mode, because reloading clears the grid source
            // those modes work on.
            if (this.isAddingNewWayBill || this.addingWayBillsAlt)
            {
                MessageBox.Show("You should complete or cancel current operation first!");
                return;
            }

            WayBill selectedItem = null;
            if (wayBillTreeView.SelectedItem != null)
                selectedItem = wayBillTreeView.SelectedItem as WayBill;
            callDeliveryDataGrid.ItemsSource = null;

            // Loading all data
            DataProvider.NeedRefresh = true;
            DataProvider.GetRange<WayBill>(
                new CommonFilterConditions
                {
                    StartDate = startDatePicker.SelectedDate.Value.Date,
                    EndDate = endDatePicker.SelectedDate.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59),
                    AllBranches = allBranchCheckBox.IsChecked ?? false,
                    CurrentBranchID = BranchID
                }, null
            );
          
            UpdateSearchTextBoxContext();

            // If selected before reload - select waybill using linked item
            if (selectedItem != null)
            {
                // The previously selected waybill is reselected only if the reloaded tree still
                // has a container for that same object.
                TreeViewItem currWayBill = wayBillTreeView.ItemContainerGenerator.ContainerFromItem(selectedItem) as TreeViewItem;
                if (currWayBill != null)
                    currWayBill.IsSelected = true;
            }
        }

        /// <summary>
        /// Only a user click on a saved waybill's box (box focused, ID above 0) moves focus away
        /// and, with tracking on, applies at once; changes arriving through binding skip that. With
        /// tracking on the box is then locked.
        /// </summary>
        private void completeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender != null && ((Control)sender).DataContext != null && ((Control)sender).DataContext as WayBill != null)
            {
                WayBill cwb = ((Control)sender).DataContext as WayBill;
                if (cwb != null && cwb.ID > 0 && this.completeCheckBox.IsFocused)
                {
                    this.wayBillTreeView.Focus();
                    if (TrackingEnabled)
                    {
                        Apply();
                    }
                }
            }
            if (TrackingEnabled)
            {
                completeCheckBox.IsEnabled = false;
            }
        }

        /// <summary>
        /// Gates changes to a checked box: with tracking off the host's SecuredAction must set
        /// ActionPassed or focus is refused; with tracking on a checked box is refused focus. The
        /// checked and unchecked handlers act only on a focused box, so refusing focus keeps their
        /// effects from running.
        /// </summary>
        private void completeCheckBox_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!TrackingEnabled)
            {
                if ((this.completeCheckBox.IsChecked == true) && (SecuredAction != null))
                {
                    SecuredActionEventArgs sae = new SecuredActionEventArgs() { ActionPassed = false };
                    SecuredAction.Invoke(this, sae);

                    if (!sae.ActionPassed)
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
            else
            {
                if (this.completeCheckBox.IsChecked == true)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Reopening a saved waybill through a focused click clears State, StartTime and BackTime
        /// on each delivery; nothing is saved here, leaving that to Apply or Reset.
        /// </summary>
        private void completeCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((sender != null) && ((Control)sender).DataContext != null && ((Control)sender).DataContext as WayBill != null && (this.completeCheckBox.IsFocused))
            {
                WayBill cwb = ((Control)sender).DataContext as WayBill;
                if (cwb != null && cwb.ID > 0)
                {
                    foreach (CallDelivery cd in cwb.CallDeliveries)
                    {
                        cd.State = false;
                        cd.StartTime = null;
                        cd.BackTime = null;
                    }
                    this.wayBillTreeView.Focus();
                }
            }
        }

        /// <summary>
        /// Delete is offered only for incomplete waybills, and the courier box's SelectedItem
        /// binding is pushed again so it shows the new waybill's courier.
        /// </summary>
        private void wayBillInfoTabItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (wayBillInfoTabItem.DataContext as WayBill != null)
            {
                this.deleteButton.IsEnabled = !(wayBillInfoTabItem.DataContext as WayBill).Complete;
            }
            BindingExpression be = this.wayBillCourierTextBox.GetBindingExpression(AutoCompleteTextBox.SelectedItemProperty);
            if (be != null)
            {
                be.UpdateTarget();
            }
        }

        /// <summary>
        /// Hooks cd_PropertyChanged on each row's delivery as the row is generated; removing first
        /// keeps a single handler when rows are regenerated.
        /// </summary>
        private void callDeliveryDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            ((CallDelivery)(callDeliveryDataGrid.ItemContainerGenerator.ItemFromContainer(e.Row))).PropertyChanged -= new PropertyChangedEventHandler(cd_PropertyChanged);
            ((CallDelivery)(callDeliveryDataGrid.ItemContainerGenerator.ItemFromContainer(e.Row))).PropertyChanged += new PropertyChangedEventHandler(cd_PropertyChanged);
        }

        /// <summary>
        /// Opens a window whose DataContext is the delivery path address built from ClientURL,
        /// SecurityToken and the delivery's SrcUniqueID; any failure is caught and ignored.
        /// </summary>
        private void viewPathButton_Click(object sender, RoutedEventArgs e)
        {
            try {
                string callDeliveryURL = "http://" + ClientURL + "/admin/deliverypath.php?securityToken=" + SecurityToken + "&srcUniqueID=" + ((CallDelivery)(((Button)sender).DataContext)).SrcUniqueID;
                CallDeliveryPathWindow cdpw = new CallDeliveryPathWindow();
                cdpw.DataContext = callDeliveryURL;
                cdpw.Show();
            } catch
            {
            }
        }

        private void callDeliveryDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Shows the path column once the grid has loaded.
            this.PathColumn.Visibility = Visibility.Visible;
        }

        private void WayBillControl_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        // This is a hack - update binding when combobox selection changed
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Pushes the new SelectedValue into the bound source at once rather than waiting for
            // the binding's normal update.
            BindingExpression be = (sender as ComboBox).GetBindingExpression(Selector.SelectedValueProperty);
            if (be != null)
            {
                be.UpdateSource();
            }
        }

        private void barCodeTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            { 
                // The text is captured before the box is cleared, and the lookup runs on a new
                // thread so scanning can continue; SearchBarcode posts its UI work back through
                // the dispatcher.
                string BarcodeTrimmed = barCodeTextBox.Text.Trim();
                Thread bct = new Thread(new ThreadStart(() =>
                {
                    SearchBarcode(BarcodeTrimmed);
                }));
                bct.Start();
                barCodeTextBox.Text = "";
            }
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // While building a new waybill, closing a drop-down sends focus back to the barcode
            // box for the next scan.
            if (this.isAddingNewWayBill)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    FocusManager.SetFocusedElement((DependencyObject)this, (IInputElement)this.barCodeTextBox);
                    Keyboard.Focus(this.barCodeTextBox);
                }));
            }
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Only an incomplete waybill can be deleted; its deliveries are unlinked, the waybill
            // deleted and saved, then Apply reports the change.
            WayBill currWayBill = wayBillTreeView.SelectedItem as WayBill;
            if (currWayBill != null && (!currWayBill.Complete))
            {
                if (MessageBox.Show(LocalizationHelper.Instance["ProceedMsg"], LocalizationHelper.Instance["Question"],
                    MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    currWayBill.CallDeliveries.ToList().ForEach((cd) =>
                    {
                        cd.WayBillID = null;
                    });
                    DataProvider.Delete<WayBill>(currWayBill);
                    DataProvider.Save();
                    Apply();
                }
            }
        }
    }
}
