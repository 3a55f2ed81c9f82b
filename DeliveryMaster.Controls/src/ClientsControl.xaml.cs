/*
 * Backs a WPF control that shows clients in a virtualized tree, searches them, adds clients,
 * projects and recipients, and edits the selected client on a details tab. All data goes through
 * DataProvider. Refresh loads the client types and the total client count, then fetches the first
 * visible page, and later scroll events fetch further pages into the tree's ItemsSource. Selecting
 * a client binds the info and call-delivery tabs and reapplies the editable or read-only state of
 * the registered tab-step elements, following IsClientEditingEnabled. Recipients are added through
 * a floating search popup or by drag and drop, and most edits are saved at once through
 * DataProvider.Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DeliveryMaster.DataModel;
using DeliveryMaster.Tools;
using System.Windows.Media.Animation;
using System.Threading;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// Interaction logic for ClientsControl.xaml
    /// </summary>
    public partial class ClientsControl : FramedControlBase,IRefreshable 
    {
        /// <summary>Occurs when security password required.</summary>
        public event RoutedEventHandler PromptSecurityPassword;

        private bool isClientEditingEnabled = false;
        /// <summary>
        /// The setter stores the flag and copies it to the first context-menu item and the add
        /// button. It does not restyle the tab-step elements; that happens on the next
        /// UpdateVisuals or when an element loads.
        /// </summary>
        public bool IsClientEditingEnabled
        {
            get { return isClientEditingEnabled; }
            set
            {
                isClientEditingEnabled = value;
                (clientTreeView.ContextMenu.Items[0] as MenuItem).IsEnabled = addNewClientButton.IsEnabled = isClientEditingEnabled;
            }
        }

        string range;
        /// <summary>
        /// Parses a "start-end" text into startID and endID. For example "100-250" splits into
        /// "100" and "250". A single number such as "42" gives 42 for both ends, because the first
        /// and last parts are the same entry. Empty parts are dropped, so "-5" also gives 5 and 5.
        /// A part that is not numeric makes Convert.ToInt32 throw FormatException. A null or empty
        /// value resets both ends to -1, which turns off highlighting in Grid_Loaded.
        /// </summary>
        public string Range
        {
            get { return range; }
            set
            {
                range = value;
                if (!string.IsNullOrEmpty(range))
                {
                    string[] rs = Range.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    startID = Convert.ToInt32(rs[0].Trim());
                    endID =Convert.ToInt32(rs[rs.Length - 1].Trim());
                }
                else
                {
                    startID = -1;
                    endID = -1;
                }
            }
        }

        /// <summary>
        /// Filled in load order by TabStepElement_Loaded. That order sets the Return-key focus
        /// cycle, and AddClient focuses index 1, so that action needs at least two registered
        /// elements.
        /// </summary>
        List<FrameworkElement> tabStepElements = new List<FrameworkElement>();
        /// <summary>
        /// One shared popup for every recipient row. Its Tag holds the TreeViewItem last hovered in
        /// Grid_MouseEnter, and uddp_Delete acts on that item.
        /// </summary>
        UpDownDeletePopup uddp;
        public ClientsControl()
        {
            InitializeComponent();
            // Apply and Reset start disabled. Data is not loaded here; the Loaded handler calls
            // Refresh.
            DisableButtons();
            clientInfoTabItem.DataContextChanged += new DependencyPropertyChangedEventHandler(clientInfoTabItem_DataContextChanged);
            Loaded += new RoutedEventHandler(ClientsControl_Loaded);
            clientTreeView.ExpandSelectItem += new RoutedEventHandler(clientTreeView_ExpandSelectItem);
            clientTreeView.ItemHeightChanged += new ItemHeightChangedEventHandler(clientTreeView_ItemHeightChanged);
            uddp = new UpDownDeletePopup() { StaysOpen = false };
            uddp.Delete += new RoutedEventHandler(uddp_Delete);
            uddp.MoveUp += new RoutedEventHandler(uddp_MoveUp);
            uddp.MoveDown += new RoutedEventHandler(uddp_MoveDown);
        }

        void clientTreeView_ItemHeightChanged(object sender, ItemSizeChangedEventArgs e)
        {
            // Moves the popup down from its target by the current item height reported by the
            // tree.
            uddp.VerticalOffset = e.NewItemHeight;
        }

        void uddp_MoveDown(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Sorry, movedown logic has not been implemented yet");
        }

        void uddp_MoveUp(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Sorry, moveup logic has not been implemented yet");
        }

        void uddp_Delete(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Do you want to proceed?", "Question", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // The hovered recipient's parent node decides which collection it is removed from.
                // If there is no parent node, nothing is deleted.
                TreeViewItem p = clientTreeView.GetParentTreeViewItem(uddp.Tag as TreeViewItem);
                if (p != null)
                {
                    if (p.DataContext is Client)
                    {
                        // A Client parent removes the recipient from that client. Any other parent
                        // is passed on as a Project.
                        DataProvider.DeleteFrom(p.DataContext as Client,(uddp.Tag as TreeViewItem).DataContext as Recipient);
                    }
                    else
                    {
                        DataProvider.DeleteFrom<Project, Recipient>(p.DataContext as Project, (uddp.Tag as TreeViewItem).DataContext as Recipient);
                    }
                }
            }
        }

        void clientTreeView_ExpandSelectItem(object sender, RoutedEventArgs e)
        {
            // Finds the first EditableLabelControl under the item the tree expanded and selected,
            // and sets BeginEditAfterLoad on it.
            EditableLabelControl p = VirtualTreeViewControl.GetDescendantByType(sender as Visual, typeof(EditableLabelControl)) as EditableLabelControl;
            if (p != null)
            {
                p.BeginEditAfterLoad = true;
            }
        }

        void ClientsControl_Loaded(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        void ClientsControl_LostFocus(object sender, RoutedEventArgs e)
        {
            mgr.ClosePopup();
        }

        void clientInfoTabItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // From now on, each property change on the new client saves right away and then turns
            // Apply and Reset off again.
            if (e.NewValue is Client)
            {
                (e.NewValue as Client).PropertyChanged += (s, ea) => 
                { 
                    applyButton.IsEnabled = resetButton.IsEnabled = true;
                    DataProvider.Save();
                    DisableButtons();
                };
            }
            // Apply still being enabled means the previous client has unsaved edits. Yes saves
            // them; No cancels them on the old client (e.OldValue).
            if (applyButton.IsEnabled)
            {
                switch (MessageBox.Show(LocalizationHelper.Instance["NotSavedChangesMessageText"], LocalizationHelper.Instance["Confirmation"], MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Yes:
                        DataProvider.Save();
                        break;
                    case MessageBoxResult.No:
                        DataProvider.Cancel<Client>(e.OldValue as Client);
                        break;
                }
                DisableButtons();
            }
        }

        /// <summary>
        /// Action names come from menu item tags or from ToolBarImage_Click as "Add" plus a type
        /// name. Names not listed here do nothing.
        /// </summary>
        private void PerformUserAction(string action)
        {
            switch (action)
            {
                case "AddClient":
                    DataProvider.Add<Client>();
                    // The virtual tree's count is raised by hand rather than reread from
                    // DataProvider.
                    clientTreeView.VirtualItemCount ++;
                    clientTreeView.ScrollEnd();
                    tabStepElements[1].Focus();
                    break;
                case "AddRecipient":
                    // With a Client selected, its container is looked up and the popup is anchored
                    // to its first TextBlock. If the container has not been generated, no popup
                    // opens.
                    if (clientTreeView.SelectedItem != null && clientTreeView.SelectedItem.GetType() == typeof(Client))
                    {//not expanded
                        TreeViewItem t = clientTreeView.ItemContainerGenerator.ContainerFromItem(clientTreeView.SelectedItem) as TreeViewItem;
                        if (t != null)
                        {
                            ShowFastRecipientPopup(VirtualTreeViewControl.GetDescendantByType(t, typeof(TextBlock)));
                        }
                    }
                    else if (clientTreeView.SelectedItem != null && clientTreeView.SelectedItem.GetType() == typeof(Project))
                    {//expanded
                        Project p = clientTreeView.SelectedItem as Project;
                        // A project's container can only be reached through its client's
                        // container, so the lookup takes two levels. A missing container at either
                        // level skips the popup.
                        TreeViewItem t = clientTreeView.ItemContainerGenerator.ContainerFromItem(p.Client) as TreeViewItem;
                        if (t != null)
                        {
                            TreeViewItem _t = t.ItemContainerGenerator.ContainerFromItem(p) as TreeViewItem;
                            if (_t != null)
                            {
                                ShowFastRecipientPopup(VirtualTreeViewControl.GetDescendantByType(_t, typeof(EditableLabelControl)));
                            }
                        }
                    }
                    break;
                case "AddProject":
                    if (clientTreeView.SelectedItem != null && clientTreeView.SelectedItem.GetType() == typeof(Client))
                    {
                        // Adds a project to the selected client, passing null as the item, then
                        // expands the client so the project shows.
                        DataProvider.AddTo<Client, Project>(clientTreeView.SelectedItem as Client, null);
                        clientTreeView.ExpandItem(clientTreeView.SelectedItem, true);
                    }
                    break;
                case "NewCallDelivery":
                    dataEditTabControl.SelectedItem = callDeliveryTabItem;
                    break;
                case "Synchronize":
                    break;
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag must hold the action name. PerformUserAction switches on it.
            PerformUserAction((sender as MenuItem).Tag.ToString());
        }

        public void UpdateVisuals()
        {
            clientInfoTabItemContainer.IsEnabled = true;
            // Reapplies the read-only or enabled state to every registered element, following the
            // current IsClientEditingEnabled.
            tabStepElements.ForEach(elt => EnableDisable(elt));
        }

        private void clientTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (newClientPopup != null)
            {
                // Closes the recipient popup so it does not stay anchored to the previously
                // selected node.
                newClientPopup.IsOpen = false;
            }
            fastToolBar.DataContext = e.NewValue;
            // Only a Client rebinds the tabs. Selecting a project or recipient disables the
            // container but leaves the last client bound.
            if (e.NewValue is Client)
            {
                UpdateVisuals();
                clientInfoTabItem.DataContext = e.NewValue;
                callDeliveryTabItem.DataContext = e.NewValue;
            }
            else
            {
                clientInfoTabItemContainer.IsEnabled = false;
            }
        }

        //tab sheet element event handlers
        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            // On Yes, Cancel discards the edits on the bound client and the buttons turn off.
            if (MessageBox.Show(LocalizationHelper.Instance["ReplaceAllChangesMessageText"], LocalizationHelper.Instance["Question"], MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                //load from data source
                DataProvider.Cancel<Client>(clientInfoTabItem.DataContext as Client);
                DisableButtons();
            }
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            DataProvider.Save();
            DisableButtons();
        }

        /// <summary>
        /// Set while DoDragDrop runs. DoDragDrop blocks until the drop ends while mouse moves keep
        /// arriving, so this flag stops a second drag from starting.
        /// </summary>
        bool isDragging = false;
        private void clientTreeView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && !isDragging)
            {
                Point p = e.GetPosition(null);
                // Starts a drag once the pointer has moved past the system drag distance on either
                // axis since the button press. Both points are measured with GetPosition(null).
                if (Math.Abs(p.X - startDragPoint.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(p.Y - startDragPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    StartDrag(e);
                }
            }
        }

        Point startDragPoint = new Point();
        private void clientTreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startDragPoint = e.GetPosition(null);
        }

        private void StartDrag(MouseEventArgs e)
        {
            isDragging = true;
            object o = clientTreeView.SelectedItem;
            // Only a selected Client or Recipient can be dragged. The shared "inadt" format key is
            // what clientTreeView_Drop reads back.
            if (o is Client || o is Recipient)
            {
                DataObject obj = new DataObject("inadt", o);
                if (obj != null)
                {
                    DragDropEffects de = DragDropEffects.None;
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        de = DragDropEffects.Link;
                    }
                    DragDrop.DoDragDrop(clientTreeView, obj, de);
                }
            }
            isDragging = false;
        }

        private void clientTreeView_Drop(object sender, DragEventArgs e)
        {
            object o = e.Data.GetData("inadt");
            // The drop target is the data of the element under the pointer, not the selected item.
            object t = (e.OriginalSource as FrameworkElement).DataContext;
            // Accepted cases: a Client dropped on a Client, or a Client or Recipient dropped on a
            // Project. Every other pairing is ignored.
            if (t is Client)
            {
                if (o is Client)
                {
                    DataProvider.AddTo<Client, Client>(t as Client, o as Client);
                }
            }
            else if (t is Project)
            {
                if (o is Client)
                {
                    DataProvider.AddTo<Project, Client>(t as Project, o as Client);
                }
                else if (o is Recipient)
                {
                    DataProvider.AddTo<Project, Recipient>(t as Project, o as Recipient);
                }
            }
        }

        /// <summary>
        /// Created on first use and reused afterwards. Only its Child and handlers are replaced on
        /// each opening.
        /// </summary>
        private PopupNonTopmost newClientPopup;
        FloatingPanelLayoutManager mgr;
        private void ShowFastRecipientPopup(object sender)
        {
            if (newClientPopup == null)
            {
                newClientPopup = new PopupNonTopmost();
                newClientPopup.Topmost = false;
            }
            // Calls made while the popup is open do nothing.
            if (!newClientPopup.IsOpen)
            {
                newClientPopup.Placement = PlacementMode.Relative;
                // The offset starts at 20 and grows by 17.5 for each existing recipient. For
                // example, a project with 4 recipients gives 20 + 4 × 17.5 = 90.
                newClientPopup.VerticalOffset = 20;
                newClientPopup.PlacementTarget = sender as UIElement;
                if ((sender as FrameworkElement).DataContext is Project)
                {
                    Project p = (sender as FrameworkElement).DataContext as Project;
                    newClientPopup.DataContext = p;

                    TreeViewItem t = clientTreeView.ItemContainerGenerator.ContainerFromItem(p.Client) as TreeViewItem;
                    if (t != null)
                    {
                        TreeViewItem _t = t.ItemContainerGenerator.ContainerFromItem(p) as TreeViewItem;
                        if (_t != null)
                        {
                            // Expands the project node so its recipients are visible under the
                            // popup.
                            if (!_t.IsExpanded)
                            {
                                _t.IsExpanded = true;
                            }
                        }
                    }

                    newClientPopup.VerticalOffset += p.Recipients.Count * 17.5;
                }
                else
                {
                    Client _t = (sender as FrameworkElement).DataContext as Client;
                    TreeViewItem t = clientTreeView.ItemContainerGenerator.ContainerFromItem(_t) as TreeViewItem;
                    // For a client, the offset grows only when the client's container exists;
                    // otherwise it stays at 20.
                    if (t != null)
                    {
                        t.IsExpanded = true;
                        newClientPopup.VerticalOffset += _t.Recipients.Count * 17.5;
                    }
                    newClientPopup.DataContext = _t;
                }
                // A new search control is made on each opening, and the handlers below are
                // attached to that new instance.
                FastClientSearchControl fc = new FastClientSearchControl() { Height = 55, Width = 300 };
                newClientPopup.Child = fc;
                fc.AutoCompleteTextBox.PerformSearch += new PerformSearchDelegate(searchTextBox_PerformSearch);
                fc.Close += new RoutedEventHandler(fc_Close);
                fc.ClientChanged += new RoutedEventHandler(fc_ClientChanged);
                fc.Loaded += new RoutedEventHandler(fc_Loaded);
                newClientPopup.IsOpen = true;
            }
        }

        private void EditableLabelControl_TextChanged(object sender, RoutedEventArgs e)
        {
            // Saves the edited label text, then opens the recipient popup for the item that label
            // belongs to.
            DataProvider.Save();
            ShowFastRecipientPopup(sender);
        }

        void fc_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts focus in the popup's autocomplete box so typing can begin at once.
            FocusManager.SetFocusedElement(sender as DependencyObject, (newClientPopup.Child as FastClientSearchControl).AutoCompleteTextBox);
        }

        void fc_ClientChanged(object sender, RoutedEventArgs e)
        {
            // The sender is the autocomplete box, and its selected item is the client being added.
            Client addedClient = (sender as AutoCompleteTextBox).SelectedItem as Client;
            bool istobeExpanded = false;
            if (newClientPopup.DataContext is Project)
            {
                Project p = (newClientPopup.DataContext as Project);
                // Checks whether the client is already a recipient before AddTo runs, since
                // afterwards it would always be present.
                istobeExpanded = p.Recipients.Where(r => r.Client == addedClient).Count() == 0;
                DataProvider.AddTo<Project, Client>(p, addedClient);
            }
            else
            {
                Client defc = newClientPopup.DataContext as Client;
                istobeExpanded = defc.Recipients.Where(cc => cc.Client == addedClient).Count() == 0;
                DataProvider.AddTo<Client, Client>(defc, addedClient);
            }
            // Only a client that was not already a recipient adds a row, so only then does the
            // popup move down 17.5 to follow the list.
            if (istobeExpanded)
            {
                newClientPopup.VerticalOffset += 17.5;
            }
        }

        void fc_Close(object sender, RoutedEventArgs e)
        {
            newClientPopup.IsOpen = false;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Checkbox changes are saved at once, with no Apply step.
            DataProvider.Save();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            DataProvider.Save();
        }

        private void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears the search and reloads the tree.
            RefreshFilter();
        }

        private void EnableDisable(object sender)
        {
            // With editing off, text boxes stay enabled but read-only, so their text can still be
            // selected. Combo boxes and checkboxes are disabled. Other element types are left
            // unchanged.
            if (!IsClientEditingEnabled)
            {
                if (sender is TextBox)
                {
                    (sender as TextBox).IsEnabled = true;
                    (sender as TextBox).IsReadOnly = true;
                }
                else if (sender is ComboBox)
                {
                    (sender as ComboBox).IsEnabled = false;
                }
                else if (sender is CheckBox)
                {
                    (sender as CheckBox).IsEnabled = false;
                }
            }
            else
            {
                 if (sender is TextBox)
                {
                    (sender as TextBox).IsEnabled = true;
                    (sender as TextBox).IsReadOnly = false;
                }
                else if (sender is ComboBox)
                {
                    (sender as ComboBox).IsEnabled = true;
                }
                else if (sender is CheckBox)
                {
                    (sender as CheckBox).IsEnabled = true;
                }
            }
        }

        private void TabStepElement_Loaded(object sender, RoutedEventArgs e)
        {
            // Elements register in the order they load, and that order is the Return-key focus
            // order.
            tabStepElements.Add(sender as FrameworkElement);
            EnableDisable(sender);
        }

        private void TabStepElement_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Wraps around with modulo. With 5 elements, Return on index 4 gives (4 + 1) % 5 =
                // 0. A sender not in the list gives IndexOf -1, so focus goes to index 0.
                tabStepElements[(tabStepElements.IndexOf(sender as FrameworkElement) + 1) % tabStepElements.Count].Focus();
            }
        }

        protected override void SetFrameWidth(double newValue)
        {
            // The frame column takes the new width in pixels.
            frameColumnDefinition.Width = new GridLength(newValue, GridUnitType.Pixel);
        }

        protected override void DisableButtons()
        {
            applyButton.IsEnabled = resetButton.IsEnabled = false;
        }

        protected override void ApplyFilter()
        {
            string searchText = searchTextBox.Text;
            // Search text under 2 characters is ignored.
            if (searchText.Length >= 2)
            {
                // DataProvider supplies the matching clients, and a local view filter is then
                // applied over them.
                clientTreeView.ItemsSource = DataProvider.GetRange<Client>(new SearchData() { SearchString = searchText, Internal = innerSearchOn }, this);
                refreshButton.IsEnabled = true;
                if (clientTreeView.Items.CanFilter)
                {
                    // Case-insensitive substring match across the name, address, contact and phone
                    // fields. For example "ber" keeps a client whose City is "Berlin". Comments is
                    // the only field checked for null.
                    clientTreeView.Items.Filter = o =>
                    {
                        Client c = o as Client;
                        return c.ClientName.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1
                            || c.City.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1
                            || (c.Comments != null && c.Comments.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1)
                            || c.ContactPerson.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1
                            || c.Email.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1
                            || c.Fax.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1
                            || c.IndexCode.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1
                            || c.Mobile.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1
                            || c.Street.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1
                            || c.Telephone.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1;
                    };
                }
            }
        }

        protected override void RefreshFilter()
        {
            // Clears the text, removes the view filter, disables Refresh, and tells the tree to
            // repopulate.
            searchTextBox.Text = "";
            searchTextBox.SelectAll();
            if (clientTreeView.Items.CanFilter)
            {
                clientTreeView.Items.Filter = null;
            }
            refreshButton.IsEnabled = false;
            clientTreeView.Repopulate();
        }

        bool searchTextBox_PerformSearch(object o, PerformSearchEventArgs e)
        {
            // Two modes. When the main search box has an ItemsSource, an item matches only if its
            // ClientName starts with the sender's text.
            if (searchTextBox.ItemsSource != null)
            {
                return (e.Data as Client).ClientName.IndexOf((o as AutoCompleteTextBox).Text, StringComparison.InvariantCultureIgnoreCase) == 0;
            }
            else
            {
                // Otherwise e.Data is read as the typed text. At 2 or more characters,
                // DataProvider results go straight into the sender's list, and true is always
                // returned.
                string s = e.Data.ToString();
                if (s.Length >= 2)
                {
                    (o as AutoCompleteTextBox).SetDirectSearchResults(DataProvider.GetRange<Client>(new SearchData() { SearchString = s, Internal = innerSearchOn }, this));
                }
                return true;
            }
        }

        void searchTextBox_ApplyFilter(object sender, RoutedEventArgs e)
        {
            ApplyFilter();
        }

        void searchTextBox_RefreshFilter(object sender, RoutedEventArgs e)
        {
            RefreshFilter();
        }

        void clientTreeView_ScrollPositionChanged(object sender, ScrollPositionChangedEventArgs e)
        {
            if (DataProvider != null)
            {
                // Replaces ItemsSource with one page: TakeItems clients starting at
                // CurrentPosition.
                clientTreeView.ItemsSource = DataProvider.GetRange<Client>(Convert.ToInt32(e.CurrentPosition), e.TakeItems);
            }
        }

        void Grid_MouseEnter(object sender, MouseEventArgs e)
        {            
            Grid g = sender as Grid;
            uddp.IsOpen = false;
            // The grid's visual parent is templated by the row's TreeViewItem, and the popup
            // remembers that item for Delete. Tag is updated for any row, but only recipient rows
            // open the popup.
            FrameworkElement f = VisualTreeHelper.GetParent(g) as FrameworkElement;
            uddp.Tag = f.TemplatedParent as TreeViewItem;
            if (g.DataContext is Recipient)
            {
                if (uddp.PlacementTarget != null)
                {
                    (uddp.PlacementTarget as Grid).Background = new SolidColorBrush(Colors.White);
                }
                uddp.PlacementTarget = sender as UIElement;
                uddp.IsOpen = true;
                g.Background = new SolidColorBrush(Colors.SkyBlue);
                uddp.Child.MouseLeave += (s, me) =>
                {
                    uddp.IsOpen = false;
                };
            }
        }

        void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void ToolBarImage_Click(object sender, RoutedEventArgs e)
        {
            // Builds the action from the source type's name. For example, a Project source gives
            // "AddProject".
            PerformUserAction("Add" + (sender as ToolBarImage).SourceType.Name);
        }

        bool isPromptingPassword;
        bool passwordChecked = false;
        private void blockedCheckBox_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // isPromptingPassword stops the prompt from firing again when focus moves during it.
            // Once a prompt passes, passwordChecked keeps further prompts off for the rest of the
            // control's life.
            if (PromptSecurityPassword != null && !isPromptingPassword && !passwordChecked)
            {
                isPromptingPassword = true;
                PromptSecurityPassword(this, e);
                // A handler that sets e.Handled refuses access, and focus moves to the client type
                // combo box instead.
                if(e.Handled)
                {
                    Keyboard.Focus(clientTypeComboBox);
                }
                else
                {
                    passwordChecked = true;
                    Keyboard.Focus(sender as IInputElement);
                }
                isPromptingPassword = false;
            }
        }
        
        public void Refresh()
        {
            // Does nothing while DataProvider is null.
            if (DataProvider != null)
            {
                // Client types are stored on the converter before the combo box is bound to them.
                IntToClientTypeValueConverter.AvailableClientTypes = DataProvider.GetList<ClientType>();
                clientTypeComboBox.ItemsSource = IntToClientTypeValueConverter.AvailableClientTypes;
                // The total is set before the first page is requested, so the virtual tree knows
                // its full size.
                clientTreeView.VirtualItemCount = DataProvider.GetCount<Client>();
                // A synthetic scroll event at position 0 loads as many clients as are visible.
                clientTreeView_ScrollPositionChanged(this,
               new ScrollPositionChangedEventArgs()
               {
                   CurrentPosition = 0,
                   TakeItems = clientTreeView.VisibleItemCount
               });
            }
        }

        bool innerSearchOn = false;
        private void findInnerTextButton_Click(object sender, RoutedEventArgs e)
        {
            //clear searchtextbox content
            RefreshFilter();
            searchTextBox.ResetFocusState();
            FocusManager.SetFocusedElement(this, sender as IInputElement);
            // Toggles inner search. ApplyFilter and PerformSearch pass this flag as
            // SearchData.Internal, and a red border marks it as on.
            innerSearchOn = !innerSearchOn;
            if (innerSearchOn)
            {
                findInnerTextButton.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                findInnerTextButton.BorderBrush = null;
            }
            // The Timer callback runs on a thread-pool thread, so focus is returned to the search
            // box through the Dispatcher.
            Timer t = new Timer(o =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FocusManager.SetFocusedElement(this, searchTextBox);
                    }));
            });
            // Fires once after 100 ms; a period of -1 means it does not repeat.
            t.Change(100, -1);
        }

        private void findInnerTextButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void findInnerTextButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        void clientTypeComboBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is Client)
            {
                Client c = e.NewValue as Client;
                // Clients with ID above 900000 get the first two combo entries disabled; other
                // clients get them enabled again.
                if (c.ID > 900000)
                {
                    if (clientTypeComboBox.Items.Count > 0)
                    {
                        // ContainerFromIndex gives null for a container not yet generated, and the
                        // empty catch swallows the resulting exception. It does the same when
                        // there are fewer than two items.
                        try
                        {
                            ((ComboBoxItem)clientTypeComboBox.ItemContainerGenerator.ContainerFromIndex(0)).IsEnabled = false;
                            ((ComboBoxItem)clientTypeComboBox.ItemContainerGenerator.ContainerFromIndex(1)).IsEnabled = false;
                        }
                        catch
                        { } ;
                    }
                }
                else
                {
                    if (clientTypeComboBox.Items.Count > 0)
                    {
                        try
                        {
                            ((ComboBoxItem)clientTypeComboBox.ItemContainerGenerator.ContainerFromIndex(0)).IsEnabled = true;
                            ((ComboBoxItem)clientTypeComboBox.ItemContainerGenerator.ContainerFromIndex(1)).IsEnabled = true;
                        }
                        catch { };
                    };
                }
            }
        }

        #region CLient range check
        /// <summary>
        /// A value of -1 means no range is set.
        /// </summary>
        int startID = -1, endID = -1;
        /// <summary>
        /// One shared brush, so the reference check below can tell whether a row is already
        /// colored.
        /// </summary>
        Brush orangeBrush = new SolidColorBrush(Colors.DarkOrange);
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Deferred through the Dispatcher so the check runs after the row has finished
            // loading.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Any exception, such as a non-Client DataContext or a missing nameTextBlock,
                    // is swallowed and the row stays as it is.
                    try
                    {
                        Client c = (sender as Grid).DataContext as Client;
                        // A non-null Tag marks a row that is already colored, so it is skipped.
                        if ((sender as Grid).Tag != null)
                        {
                            return;
                        }
                        // Bounds are inclusive. With Range "100-250", ClientNum 180 and 250 turn
                        // orange and 251 does not. Coloring is only added here, never removed.
                        if (startID != -1 && c.ClientNum >= startID && c.ClientNum <= endID)
                        {
                            TextBlock t = (sender as Grid).FindName("nameTextBlock") as TextBlock;
                            if (t.Foreground != orangeBrush)
                            {
                                t.Foreground = orangeBrush;
                                (sender as Grid).Tag = true;
                            }
                        }
                    }
                    catch
                    { }
                }));
        }
        #endregion
    }
}
