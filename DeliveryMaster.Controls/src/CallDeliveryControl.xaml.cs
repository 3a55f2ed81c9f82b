/*
 * Hosts an editable grid of calls and deliveries for one branch, loads rows through an
 * IDataProvider and saves user edits back through it. The filter controls fill CurrentConditions,
 * which Refresh passes to the provider. ApplyFilter then narrows the loaded rows with a view
 * predicate, or, when the date panel is disabled, asks the provider for rows by order ID instead.
 * Edits raise PropertyChanged on CallDelivery rows, which enables the buttons and, after Loaded
 * has set IsSelected, queues a save at once. A thread-pool timer, started when DataProvider is
 * assigned, posts a refresh once a minute and an optional warning about a stale receipt time to
 * the UI thread.
 */
#region Using Declarations

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using DeliveryMaster.DataModel;
using DeliveryMaster.Tools;
using DeliveryMaster.Remote;

#endregion

namespace DeliveryMaster.Controls
{
  public partial class CallDeliveryControl : CommonControlBase, IRefreshable
  {
    #region Fields

    /// <summary>
    /// Расположение файла верхнего логотипа для печати
    /// </summary>
    public static readonly DependencyProperty TopLogoUrlProperty
      = DependencyProperty.Register("TopLogoUrl", typeof(string), typeof(CallDeliveryControl),
        new PropertyMetadata("http://reports.example/CM/images/rptlogo_top.jpg"));

    /// <summary>
    /// Расположение файла нижнего логотипа для печати
    /// </summary>
    public static readonly DependencyProperty BottomLogoUrlProperty
      = DependencyProperty.Register("BottomLogoUrl", typeof(string), typeof(CallDeliveryControl),
        new PropertyMetadata("http://reports.example/CM/images/rptlogo_bot.jpg"));

    /// <summary>
    /// Флаг для задания видимости колонки и фильтра для поля 'клиент'
    /// </summary>
    public static readonly DependencyProperty ShowSearchClientProperty =
        DependencyProperty.Register("ShowSearchClient", typeof(bool), typeof(CallDeliveryControl),
            new PropertyMetadata(false, new PropertyChangedCallback((o, a) =>
        {
          // A dependency property callback runs only when the value changes, so the default false
          // never reaches this code. CallDeliveryControl_Loaded therefore applies the same
          // visibility rule again.
          CallDeliveryControl cdc = o as CallDeliveryControl;
          cdc.clientFilterTextBox.Visibility = cdc.clientLabel.Visibility = (bool)a.NewValue ? Visibility.Visible : Visibility.Collapsed;
          // The grid column copies the text box's visibility, so the filter box, its label and the
          // column are always shown or hidden together.
          cdc.client2Column.Visibility = cdc.clientFilterTextBox.Visibility;
        })));
    /// <summary>
    /// Подразделение, в контексте которого представлены данные вызовов и доставок для пользователя
    /// </summary>
    public int BranchID { get; set; }

    /// <summary>
    /// Таймер для обновления списка, чтобы он изменялся асинхронно
    /// </summary>
    private System.Threading.Timer refreshTimer;

    /// <summary>
    /// Признак того, что приложение работает в режиме клиентской части селфдиспетчинга
    /// </summary>
    public bool ShowSearchClient
    {
      get { return (bool)GetValue(ShowSearchClientProperty); }
      set { SetValue(ShowSearchClientProperty, value); }
    }

    /// <summary>
    /// Расположение файла верхнего логотипа для печати
    /// </summary>
    public string TopLogoUrl
    {
      get { return GetValue(TopLogoUrlProperty) as string; }
      set { SetValue(TopLogoUrlProperty, value); }
    }
    /// <summary>
    /// Расположение файла нижнего логотипа для печати
    /// </summary>
    public string BottomLogoUrl
    {
      get { return GetValue(BottomLogoUrlProperty) as string; }
      set { SetValue(BottomLogoUrlProperty, value); }
    }

    /// <summary>
    /// The conditions object is created once in the constructor and refilled in place by
    /// ReInitCurrentConditions before each provider query.
    /// </summary>
    public CallDeliveryFilterConditions CurrentConditions {get; private set; }

    /// <summary>
    /// Data provider
    /// </summary>
    private IDataProvider dataProvider = null;

    /// <summary>
    /// Поставщик данных, в контексте которого будут взяты и внесены данные пользователем
    /// </summary>
    public IDataProvider DataProvider
    {
      get { return dataProvider; }
      set 
      { 
        dataProvider = value;
        // Every assignment restarts the timer with a one-minute due time and period. The timer is
        // created without a due time, so it stays idle until a provider is set and no refresh tick
        // can run without one.
        refreshTimer.Change(new TimeSpan(0, 1, 0), new TimeSpan(0, 1, 0));
      }
    }

    private AutoCompleteTextBox currentlyLoadedTextBox = null;

    #endregion

    #region Properties

    /// <summary>
    /// Признак необходимости проверки зависания процесса SyncDM
    /// </summary>
    public bool CheckSyncDMRunning { get; set; }

    /// <summary>
    /// Copies the current filter controls into CurrentConditions. This runs before each Refresh
    /// query, so the provider always sees what is on screen.
    /// </summary>
    private void ReInitCurrentConditions()
    {
      CurrentConditions.StartDate = startDatePicker.SelectedDate.Value;
      // The end date is widened to the last second of the chosen day, so the whole day is
      // included. For example, a picked end day becomes that day at 23:59:59.
      CurrentConditions.EndDate = endDatePicker.SelectedDate.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
      CurrentConditions.ClientName = clientFilterTextBox.Text;
      CurrentConditions.CourierName = courierFilterTextBox.Text;
      CurrentConditions.AllBranches = allBranchCheckBox.IsChecked.HasValue ? allBranchCheckBox.IsChecked.Value : false;
      CurrentConditions.CurrentBranchID = this.BranchID;
      int res = 0;
      // If the order ID box holds text that is not a number, TryParse leaves res at 0, so Number
      // becomes 0.
      Int32.TryParse(orderIDFilterTextBox.Text, out res);
      CurrentConditions.Number = res;
      CurrentConditions.ShowBeingExecutedOnly = showBeingExecutedCheckBox.IsChecked.Value;
    }

    #endregion

    #region Constructors

    public CallDeliveryControl()
    {
      InitializeComponent();
      // The callback runs on a thread-pool thread. Grid and database work is therefore posted to
      // the UI thread through the Dispatcher.
      refreshTimer = new System.Threading.Timer((o) =>
        {
          // The timer is stopped while the callback runs, so ticks cannot overlap. It is restarted
          // at the end after both actions are queued, not after they have run.
          refreshTimer.Change(-1, -1);
          try
          {
            Dispatcher.BeginInvoke((Action)(() =>
            {
              // Проверка на наличие зависаний SyncDM
              if (CheckSyncDMRunning)
              {
                using (DeliveryMasterModelContainer model = new DeliveryMasterModelContainer(ModelContainerHelper.Connection.ConnectionString))
                {
                  GlobalSetting settingRow = model.GlobalSettings.Where(gc => gc.Name == "LastReceiptTime").FirstOrDefault();
                  if (settingRow != null && !string.IsNullOrEmpty(settingRow.Value))
                  {
                    // LastReceiptTime is read as a fixed-position string: year at 0–3, month at
                    // 4–5, day at 6–7, hour at 9–10, minute at 12–13 and seconds at 15–16.
                    int year = Convert.ToInt32(settingRow.Value.Substring(0, 4));
                    int month = Convert.ToInt32(settingRow.Value.Substring(4, 2));
                    int day = Convert.ToInt32(settingRow.Value.Substring(6, 2));

                    int hour = Convert.ToInt32(settingRow.Value.Substring(9, 2));
                    int minute = Convert.ToInt32(settingRow.Value.Substring(12, 2));
                    int seconds = Convert.ToInt32(settingRow.Value.Substring(15, 2));

                    DateTime receiptDateTime = new DateTime(year, month, day, hour, minute, seconds);
                    // The warning appears once the stored receipt time is more than ten minutes
                    // old. With this check it can come back on every one-minute tick until the
                    // setting is updated.
                    if (receiptDateTime.AddMinutes(10) < DateTime.Now)
                    {
                      // В последние 10 минут не было заказов
                      System.Windows.MessageBox.Show(LocalizationHelper.Instance["SyncDMHangMsg"], "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                  }
                }
              }
            }));
            // Обновление журнала вызовов
            Dispatcher.BeginInvoke((Action)Refresh);
          }
          catch { }
          // The catch only covers the queuing calls. Exceptions thrown inside the posted actions
          // arise later on the UI thread and are not caught here.
          refreshTimer.Change(new TimeSpan(0, 1, 0), new TimeSpan(0, 1, 0));
        });
      // The default view covers yesterday from midnight through the end of today, shows only rows
      // being executed, and has empty text filters.
      CurrentConditions = new CallDeliveryFilterConditions() 
      { 
        StartDate = DateTime.Now.AddDays(-1).Date,
        EndDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59),
        ClientName = "",
        CourierName = "",
        Number = 0,
        ShowBeingExecutedOnly = true
      };
      startDatePicker.SelectedDate = CurrentConditions.StartDate;
      endDatePicker.SelectedDate = CurrentConditions.EndDate;
      this.orderIDFilterTextBox.Text = CurrentConditions.Number != 0 ? CurrentConditions.Number.ToString() : "";
      showBeingExecutedCheckBox.IsChecked = CurrentConditions.ShowBeingExecutedOnly;
      this.Loaded += new RoutedEventHandler(CallDeliveryControl_Loaded);
      this.Unloaded += new RoutedEventHandler(CallDeliveryControl_Unloaded);
      EnableButtons(false);
      // Start dates later than today cannot be picked from the start date picker.
      startDatePicker.DisplayDateEnd = DateTime.Now.Date;
    }

    private void CallDeliveryControl_Unloaded(object sender, RoutedEventArgs e)
    {
      // IsSelected is false while the control is not loaded, and EnableButtons uses it to decide
      // whether an edit is saved at once.
      this.IsSelected = false;
    }

    private void CallDeliveryControl_Loaded(object sender, RoutedEventArgs e)
    {
      this.IsSelected = true;
      this.clientFilterTextBox.Visibility = this.clientLabel.Visibility = client2Column.Visibility =
        this.ShowSearchClient ? Visibility.Visible : Visibility.Collapsed;
      // On load, data is pulled only when both a DataContext and a provider exist. Clearing
      // NeedRefresh marks the provider as refreshed by this call.
      if (this.DataContext != null && DataProvider != null)
      {
        DataProvider.NeedRefresh = false;
        this.Refresh();
      }
    } 

    #endregion

    #region Methods

    /// <summary>
    /// Enabling the buttons while the control is selected also calls Apply, which saves and then
    /// calls EnableButtons(false). Edits in the active control are therefore saved almost as soon
    /// as they are made.
    /// </summary>
    private void EnableButtons(bool enable)
    {
      this.applyButton.IsEnabled = this.cancelButton.IsEnabled = enable;
      if (enable && this.IsSelected)
        Apply();
    }

    /// <summary>
    /// Removing the handler before adding it keeps exactly one cd_PropertyChanged subscription per
    /// row, however often this runs. Removing a handler that was never added has no effect.
    /// </summary>
    private void SetPropertyChanged()
    {
      // Бежим по динамически биндованому списку этого контрола
      foreach (var obj in callDeliveryDataGrid.Items)
      {
        CallDelivery cd = obj as CallDelivery;
        cd.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(cd_PropertyChanged);
        cd.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(cd_PropertyChanged);
      }
    }

    /// <summary>
    /// Обновить данные в таблице
    /// </summary>
    public void Refresh()
    {
      // While the apply button is enabled, edits are pending and Refresh does nothing, so the grid
      // is not reloaded under them. Otherwise it requeries, recounts, refilters and raises Updated
      // in that order.
      if (!applyButton.IsEnabled)
      {
        ReInitCurrentConditions();
        if (this.DataProvider != null)
          DataProvider.GetRange<CallDelivery>(CurrentConditions, null);
        else
          throw new Exception("Delivery control data provider is null!");
        // Counts are taken from the grid's item view before ApplyFilter runs in this call, so any
        // predicate already set on that view still applies.
        UpdateCounts();
        ApplyFilter();
        if (Updated != null)
          Updated();
      }
    }

    /// <summary>
    /// Обновляет информацию о количестве доставок и вызовов
    /// </summary>
    private void UpdateCounts()
    {
      // Обновляем счетчики вызовов и доставок
      deliveryCountTextBlock.Text = callDeliveryDataGrid.Items.Cast<CallDelivery>()
        .Where(cd => cd.OrderID != null && cd.OrderID != 0 && (cd.State == null || cd.State != true)).Count().ToString();
      // A row is a call when OrderID is null or 0, and a delivery otherwise. In both counts, rows
      // whose State is true are left out.
      callCountTextBlock.Text = callDeliveryDataGrid.Items.Cast<CallDelivery>()
        .Where(cd => (cd.OrderID == null || cd.OrderID == 0) && (cd.State == null || cd.State != true)).Count().ToString();
    }

    /// <summary>
    /// Cобытие кнопки внешнего поиска
    /// </summary>
    private void performExtSearchButton_Click(object sender, RoutedEventArgs e)
    {
      // Apply only queues a save on the Dispatcher, so the Refresh right after it may run while
      // the save is still pending.
      Apply();
      this.Refresh();
    }

    /// <summary>
    /// Комплект действий в ответ на действия пользователя
    /// </summary>
    private void PerformUserAction(string action)
    {
      if (DataProvider != null)
      {
        // Calling ApplyFilter after the clear matters: with the date panel disabled it skips the
        // server query, because the ID text is now empty.
        this.orderIDFilterTextBox.Text = "";  // Сбрасываем текст в строке поиска ID, т.к. он должен остаться пустым после добавления новой строки
        this.ApplyFilter();  // Накладываем текущий фильтр после очистки текста в строке поиска ID
        DataProvider.Add<CallDelivery>();
        //Устанавливаем фокус в таблицу
        this.callDeliveryDataGrid.Focus();
        Keyboard.Focus(callDeliveryDataGrid);
        // После добавления сфокусироваться на последней строке и 
        // установить курсор на поле 'клиент' для ввода в это поле
        this.Dispatcher.BeginInvoke((Action)(() =>
        {
          this.callDeliveryDataGrid.SelectedIndex = this.callDeliveryDataGrid.Items.Count - 1;
          this.callDeliveryDataGrid.CurrentCell = callDeliveryDataGrid.SelectedCells[1];
          this.callDeliveryDataGrid.BeginEdit();
        }));
        UpdateCounts();
      }
      else
        throw new Exception("Delivery control data provider is null!");
    }

    /// <summary>
    /// Событие пункта меню добавления вызова
    /// </summary>
    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
      PerformUserAction("AddCalldelivery");
    }

    /// <summary>
    /// Выполняет поиск клиентов по введенному в поле тексту
    /// </summary>
    private bool AutoCompleteTextBox_PerformSearch(object o, PerformSearchEventArgs e)
    {
      (o as AutoCompleteTextBox).SetDirectSearchResults(this.DataProvider.GetRange<Client>(e.Data, this));
      // The suggestions come from the provider's Client query for the typed text, and they are
      // pushed into the sender directly.
      return true; // разрешаем поиск
    }

    private void AutoCompleteTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      // When focus moves into the suggestion list, the focus loss is cancelled and the clicked
      // item is selected instead, so picking a suggestion does not end the cell edit.
      if (e.NewFocus is ListBoxItem)
      {
        e.Handled = true;
        (e.NewFocus as ListBoxItem).IsSelected = true;
      }
    }

    /// <summary>
    /// Moves the current cell forward within the selected row, then to the first cell of the next
    /// row, and from the last cell of the last row to the apply button. For example, in a
    /// three-cell row the third cell leads to cell 0 of the next row.
    /// </summary>
    void TrySelectNextCell()
    {
      DataGridCellInfo curCellInfo = this.callDeliveryDataGrid.CurrentCell;
      int curCellIndex = this.callDeliveryDataGrid.SelectedCells.IndexOf(curCellInfo);
      if (curCellIndex < callDeliveryDataGrid.SelectedCells.Count - 1)
      {
        callDeliveryDataGrid.CurrentCell = callDeliveryDataGrid.SelectedCells[curCellIndex + 1];
      }
      else
      {
        int curRowIndex = callDeliveryDataGrid.Items.IndexOf(callDeliveryDataGrid.SelectedItem);
        if (curRowIndex < callDeliveryDataGrid.Items.Count - 1)
        {
          callDeliveryDataGrid.SelectedIndex = curRowIndex + 1;
          callDeliveryDataGrid.CurrentCell = callDeliveryDataGrid.SelectedCells[0];
        }
        else
          Keyboard.Focus(applyButton);
      }
    }

    /// <summary>
    /// Обработка команд 'Enter' и 'Delete' для списка
    /// </summary>
    private void callDeliveryDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        e.Handled = true;
        // Если есть незавершенное редактирование
        if (callDeliveryDataGrid.CurrentColumn != clientColumn && callDeliveryDataGrid.CurrentColumn != validColumn)
        {
          callDeliveryDataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
          TrySelectNextCell();
        }
        else if (callDeliveryDataGrid.CurrentColumn == clientColumn)
        {
          callDeliveryDataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
          callDeliveryDataGrid.CurrentColumn = validColumn;
        }
        else if (callDeliveryDataGrid.CurrentColumn == validColumn)
        {
          callDeliveryDataGrid.CommitEdit();
          Apply();
          // Returning here skips the BeginEdit below, so after saving no new cell edit is started.
          return;
        }
        // В независимости от событий предидущего цикла курсор попадает на следующую попадается клетку редактирования по Tab порядку
        callDeliveryDataGrid.BeginEdit();
      }
      else if (e.Key == Key.Delete)
      {
        e.Handled = true;
        if (callDeliveryDataGrid.SelectedItem != null)
        {
          // Only rows without an OrderID, that is calls, can be deleted with the Delete key. For
          // delivery rows the key is swallowed and does nothing.
          if ((callDeliveryDataGrid.SelectedItem as CallDelivery).OrderID == null)
          {
            this.ConfirmDeleteCall(callDeliveryDataGrid.SelectedItem as CallDelivery);
          }
        }
      }
    }

    private void ConfirmDeleteCall(CallDelivery call)
    {
      if (System.Windows.MessageBox.Show(LocalizationHelper.Instance["DeleteCallConfirmation"],
            LocalizationHelper.Instance["Confirmation"], MessageBoxButton.OKCancel) == MessageBoxResult.OK)
      {
        this.DataProvider.Delete(call);
      }
      // Refresh runs whether or not the user confirmed, but it only reloads when no edits are
      // pending.
      this.Refresh();
    }

    private void AutoCompleteTextBox_Loaded(object sender, RoutedEventArgs e)
    {
      currentlyLoadedTextBox = sender as AutoCompleteTextBox;
      (sender as AutoCompleteTextBox).ResetFocusState();
      // The editor becomes the focused element in the grid's focus scope and also gets keyboard
      // focus, so typing goes straight into it when the cell enters edit mode.
      FocusManager.SetFocusedElement(callDeliveryDataGrid, sender as AutoCompleteTextBox);
      Keyboard.Focus(sender as AutoCompleteTextBox);
    }

    /// <summary>
    /// Set while a save is queued. A second Apply before the queued save has run returns without
    /// queuing another.
    /// </summary>
    bool _onApply = false;

    private void Apply()
    {
      if (_onApply)
        return;
      _onApply = true;
      // The save runs later on the UI thread. The finally block clears the guard and disables the
      // buttons even when Save throws.
      Dispatcher.BeginInvoke((Action)(() =>
      {
        try
        {
          DataProvider.Save();
        }
        catch
        {
          throw;
        }
        finally
        {
          _onApply = false;
          EnableButtons(false);
        }
      }));
    }

    /// <summary>
    /// Событие кнопки применения внесенных в таблицу изменений
    /// </summary>
    private void applyButton_Click(object sender, RoutedEventArgs e)
    {
      Apply();
    }

    /// <summary>
    /// Событие кнопки отмены внесенных в таблицу изменений
    /// </summary>
    private void cancelButton_Click(object sender, RoutedEventArgs e)
    {
      if (MessageBox.Show(LocalizationHelper.Instance["ReplaceAllChangesMessageText"],
        LocalizationHelper.Instance["Question"], MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) 
      {
        // Each row in the grid is cancelled through the provider one by one. The buttons are
        // disabled afterwards, so Refresh can reload again.
        foreach (var obj in callDeliveryDataGrid.Items)
          DataProvider.Cancel(obj as CallDelivery);
        EnableButtons(false);
      }
    }

    /// <summary>
    /// Событие смены выделенной записи в списке доставок
    /// </summary>
    private void callDeliveryDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      CallDelivery cd = callDeliveryDataGrid.SelectedItem as CallDelivery;
      if (cd != null)
      {
        // Привязка адреса выбранной записи к полю ввода адреса в панели инструментов
        Binding binding = new Binding() { Path = new PropertyPath("Address"), Mode = BindingMode.TwoWay, Source = cd };
        BindingOperations.SetBinding(addressTextBox, TextBox.TextProperty, binding);
        // Перехватываем событие изменения адреса клиента
        cd.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(cd_PropertyChanged);
        cd.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(cd_PropertyChanged);
      }
    }

    private void cd_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // When the client changes, the row's address is replaced by the client's address, or cleared
      // when no client is set.
      if (e.PropertyName == "ClientID")
      {
        if ((sender as CallDelivery).Client != null)
          (sender as CallDelivery).Address = (sender as CallDelivery).Client.Address;
        else
          (sender as CallDelivery).Address = "";
      }
      else if (e.PropertyName == "Receiver" && !(sender as CallDelivery).IsReceiverModified)
      {
        (sender as CallDelivery).IsReceiverModified = true;
      }
      // Any other property change counts as a user edit and enables the buttons, except a
      // WayBillID change.
      if (e.PropertyName != "WayBillID") // При инициализации из грида
        EnableButtons(true);
    }

    /// <summary>
    /// Активация фильтра в списке доставок согласно условиям фильтрации
    /// </summary>
    public void ApplyFilter()
    {
      // A disabled date panel means search-all mode. In that mode no local predicate is built and
      // the provider is queried by order ID text instead.
      if (this.dateSearchPanel.IsEnabled)
      {
        if (this.IsLoaded && callDeliveryDataGrid.Items.CanFilter)
        {
          // The row edit in progress is committed first, because the view cannot change its filter
          // while an edit is open.
          callDeliveryDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
          if (filterSwitchCheckBox.IsChecked.Value)
          {
            callDeliveryDataGrid.Items.Filter = new Predicate<object>(
              (o) =>
                {
                  CallDelivery cd = o as CallDelivery;
                  // Every clause must hold. Order ID text matches as a substring of the number, so
                  // "12" matches 3127, while rows without an order match when the text is found in
                  // "call". Receiver and courier names match as case-insensitive substrings. With
                  // "being executed" checked, rows whose State is true are hidden. The client
                  // clause applies only to rows that have an order while the client filter is
                  // visible.
                  if (
                      ((cd.OrderID != null && (cd.OrderID.Value.ToString().IndexOf(orderIDFilterTextBox.Text) >= 0 || orderIDFilterTextBox.Text.Trim().Length == 0))
                        ||
                       (cd.OrderID == null && (orderIDFilterTextBox.Text.Length == 0 || "call".IndexOf(orderIDFilterTextBox.Text.ToLower()) != -1)))
                       &&
                       ((cd.Receiver != null &&
                         (cd.Receiver.IndexOf(receiverFilterTextBox.Text.Trim(), StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                          receiverFilterTextBox.Text.Trim().Length == 0))
                         ||
                        (cd.Receiver == null && receiverFilterTextBox.Text.Trim().Length == 0)
                       )
                       &&
                       ((cd.WayBill != null && 
                         cd.WayBill.Courier != null && 
                         (cd.WayBill.Courier.CourierName.IndexOf(courierFilterTextBox.Text.Trim(), StringComparison.InvariantCultureIgnoreCase) >= 0
                           || courierFilterTextBox.Text.Trim().Length == 0))
                         ||
                        ((cd.WayBill == null || cd.WayBill.Courier == null) && courierFilterTextBox.Text.Trim().Length == 0)
                       )
                       &&
                       (cd.State != showBeingExecutedCheckBox.IsChecked ||
                        showBeingExecutedCheckBox.IsChecked == false)
                       &&
                       ((cd.OrderID != null && clientFilterTextBox.IsVisible && 
                          cd.Order.AltClient.IndexOf(clientFilterTextBox.Text.Trim(), StringComparison.InvariantCultureIgnoreCase) >= 0)
                         || !clientFilterTextBox.IsVisible
                         || cd.OrderID == null
                         || clientFilterTextBox.Text.Trim().Length == 0)
                     )
                    return true;
                  else
                    return false;
                }
              );
          }
          else
            callDeliveryDataGrid.Items.Filter = null;
        }
      }
      else
      {
        // Если включена особый режим показа, то обращения к серверу необходимо выполнять по вводу ID заказов
        if (this.orderIDFilterTextBox.Text.Trim().Length > 0 && DataProvider != null)
        {
          // The local predicate is cleared so every row the provider returns for this ID is shown.
          callDeliveryDataGrid.Items.Filter = null;
          this.DataProvider.GetRange<CallDelivery>(this.orderIDFilterTextBox.Text.Trim(), null);
        }
      }
    }

    private void ResetFilter()
    {
      callDeliveryDataGrid.Items.Filter = null;
    }

    private void orderIDFilterTextBox_KeyUp(object sender, KeyEventArgs e)
    {
      this.ApplyFilter();
    }

    private void clientFilterTextBox_KeyUp(object sender, KeyEventArgs e)
    {
      this.ApplyFilter();
    }

    private void courierFilterTextBox_KeyUp(object sender, KeyEventArgs e)
    {
      this.ApplyFilter();
    }

    private void showBeingExecutedCheckBox_Checked(object sender, RoutedEventArgs e)
    {
      this.ApplyFilter();
    }

    private void showBeingExecutedCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      this.ApplyFilter();
    }

    private void filterSwitchCheckBox_Checked(object sender, RoutedEventArgs e)
    {
      // Switching the filter on while "search all" is checked moves ApplyFilter into its server
      // query by order ID.
      if (this.DataProvider != null && searchAllCheckBox.IsChecked == true)
        dateSearchPanel.IsEnabled = false;
      this.ApplyFilter();
    }

    private void filterSwitchCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      ResetFilter();
      // Leaving search-all mode re-enables the date panel and reloads the date-range data that the
      // ID query had replaced.
      if (!dateSearchPanel.IsEnabled)
      {
        dateSearchPanel.IsEnabled = true;
        this.Refresh();
      }
    }

    private void ToolBarImage_Click(object sender, RoutedEventArgs e)
    {
      this.PerformUserAction("Add" + (sender as ToolBarImage).SourceType.Name);
    }

    private void AutoCompleteTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
    }

    private void DataGridCell_Error(object sender, ValidationErrorEventArgs e)
    {
      e.Handled = true;
      // The validation message is shown as the cell's tooltip while the error is present, and the
      // tooltip is removed when the error is cleared.
      if (e.Action == ValidationErrorEventAction.Added)
        ToolTipService.SetToolTip((sender as Control), e.Error.Exception.Message.ToString());
      else
        ToolTipService.SetToolTip((sender as Control), null);
    }

    public event Action Updated;

    /// <summary>
    /// The binding is forced to read its source again when the text block loads, so it shows the
    /// current value.
    /// </summary>
    private void TextBlock_Loaded(object sender, RoutedEventArgs e)
    {
      (sender as TextBlock).GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
    }

    /// <summary>
    /// Обрабатывает событие Unloaded, вызывается при переходе на другую вкладку родительского TabControl
    /// </summary>
    private void AutoCompleteTextBox_Unloaded(object sender, RoutedEventArgs e)
    {
    }

    private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Any row can be deleted from its image, with the same confirmation, unlike the Delete key,
      // which works only for calls.
      ConfirmDeleteCall((sender as Image).DataContext as CallDelivery);
    }

    private void receiverFilterTextBox_KeyUp(object sender, KeyEventArgs e)
    {
      this.ApplyFilter();
    }

    private void searchAllCheckBox_Checked(object sender, RoutedEventArgs e)
    {
      // In search-all mode the date range and text filters are disabled, and only the order ID box
      // drives the server query.
      this.dateSearchPanel.IsEnabled = false;
      this.clientFilterTextBox.IsEnabled = false;
      this.receiverFilterTextBox.IsEnabled = false;
      this.courierFilterTextBox.IsEnabled = false;
      ApplyFilter();
    }

    private void searchAllCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      // The date and text filters become usable again. ApplyFilter then goes back to filtering the
      // loaded rows locally.
      this.dateSearchPanel.IsEnabled = true;
      this.clientFilterTextBox.IsEnabled = true;
      this.receiverFilterTextBox.IsEnabled = true;
      this.courierFilterTextBox.IsEnabled = true;
      ApplyFilter();
    }
    #endregion
  }
}
