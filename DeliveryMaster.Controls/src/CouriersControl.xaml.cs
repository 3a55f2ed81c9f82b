/*
 * Code-behind for a WPF screen that lists couriers and their cars in a tree and edits the selected
 * courier and its latest car in two tabs. Loaded calls Refresh, which fills the tree, car types
 * and search suggestions from DataProvider. Selecting a tree item sets each tab's DataContext. The
 * DataContextChanged handlers then hook PropertyChanged so that edits enable the apply/reset
 * buttons, and they offer to save or cancel pending edits when the context switches. The enabled
 * state of applyButton serves as the unsaved-changes flag, and DisableButtons clears it. Search
 * filtering, Return-key focus stepping and drag-and-drop of one courier onto another work through
 * the same tree and DataProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Objects.DataClasses;
using System.Linq;
using DeliveryMaster.DataModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// Interaction logic for CouriersControl.xaml
    /// </summary>
    public partial class CouriersControl : FramedControlBase
    {
        /// <summary>
        /// Filled by TabStepElement_Loaded in the order elements load; PerformUserAction focuses
        /// indexes 1 and 2, so those positions depend on that load order.
        /// </summary>
        List<FrameworkElement> tabStepElements;
        /// <summary>
        /// Window-relative point of the last left press, used as the origin for the drag-distance
        /// check.
        /// </summary>
        Point startDragPoint = new Point();
        /// <summary>
        /// Set while DoDragDrop runs, so mouse moves during a drag do not start another drag.
        /// </summary>
        bool isDragging = false;
        /// <summary>
        /// Stays null until the first listTextBlock_Loaded, so UpdateListHighlighting needs at
        /// least one list TextBlock to have loaded.
        /// </summary>
        List<TextBlock> textBlocks;

        /// <summary>
        /// Clearing both button pairs marks the edits as saved or discarded for the
        /// DataContextChanged prompts.
        /// </summary>
        protected override void DisableButtons()
        {
            applyButton.IsEnabled = resetButton.IsEnabled = false;
            applyButton2.IsEnabled = resetButton2.IsEnabled = false;
        }

        /// <summary>
        /// The width is in device-independent pixels.
        /// </summary>
        protected override void SetFrameWidth(double newValue)
        {
            frameColumnDefinition.Width = new GridLength(newValue, GridUnitType.Pixel);
        }

        public CouriersControl()
        {
            InitializeComponent();
            tabStepElements = new List<FrameworkElement>();
            // The screen starts with no pending edits.
            DisableButtons();
            courierInfoTabItem.DataContextChanged += new DependencyPropertyChangedEventHandler(courierInfoTabItem_DataContextChanged);
            carInfoTabItem.DataContextChanged += new DependencyPropertyChangedEventHandler(carInfoTabItem_DataContextChanged);
            // Loading waits for Loaded, and Refresh does nothing while DataProvider is null.
            Loaded += new RoutedEventHandler(CouriersControl_Loaded);
        }

        /// <summary>
        /// Reloads up to 65535 couriers into the tree. It stores the car types in the converter's
        /// static property so the combo box and the converter share one list. It copies the Courier
        /// items of DataContext into the autocomplete source.
        /// </summary>
        public void Refresh()
        {
            if (DataProvider == null)
                return;

            courierTreeView.ItemsSource = DataProvider.GetRange<Courier>(0, 65535);
            IntToCarTypeValueConverter.AvailableCarTypes = DataProvider.GetList<CarType>();
            carTypeComboBox.ItemsSource = IntToCarTypeValueConverter.AvailableCarTypes;
            ObservableCollection<Courier> cc = new ObservableCollection<Courier>();
            (DataContext as IEnumerable).OfType<Courier>().ToList().ForEach(c => cc.Add(c));
            searchTextBox.ItemsSource = cc;
            ((DataProviderBase)DataProvider).OnSaveFailed -= CouriersControl_OnSaveFailed;
            ((DataProviderBase)DataProvider).OnSaveFailed += CouriersControl_OnSaveFailed;
        }

        void CouriersControl_Loaded(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// A failed save is reported as a duplicate login. Apply/reset are re-enabled so the user
        /// can correct the value and retry, and the login box is focused and tinted pink until the
        /// next courier property change clears it.
        /// </summary>
        void CouriersControl_OnSaveFailed(object sender, EventArgs e)
        {
            System.Windows.MessageBox.Show(LocalizationHelper.Instance["CourierLoginExists"], LocalizationHelper.Instance["Warning"], MessageBoxButton.OK, MessageBoxImage.Exclamation);
            applyButton.IsEnabled = resetButton.IsEnabled = true;
            System.Windows.Input.FocusManager.SetFocusedElement(dataEditTabControl, loginTextBox);
            loginTextBox.SelectAll();
            loginTextBox.Background = new SolidColorBrush(Colors.LightPink);
        }

        void courierInfoTabItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A handler is attached each time a courier becomes the context; any property change
            // marks the edits unsaved and clears the login tint.
            if (e.NewValue is Courier)
            {
                (e.NewValue as Courier).PropertyChanged += (s, ea) =>
                {
                    loginTextBox.Background = null;
                    applyButton.IsEnabled = resetButton.IsEnabled = true;
                    applyButton2.IsEnabled = resetButton2.IsEnabled = true;
                };
            }

            // With edits pending, Yes saves everything and No cancels only the courier that was
            // just left; the buttons are cleared after either answer.
            if (applyButton.IsEnabled == true)
            {
                switch (System.Windows.MessageBox.Show(LocalizationHelper.Instance["NotSavedChangesMessageText"], LocalizationHelper.Instance["Confirmation"], MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Yes:
                        DataProvider.Save();
                        break;
                    case MessageBoxResult.No:
                        DataProvider.Cancel(e.OldValue as Courier);
                        break;
                }
                DisableButtons();
            }
        }

        void carInfoTabItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Null or a non-Car context, such as the empty string set for a courier without cars,
            // switches to the courier tab and skips the unsaved-changes prompt.
            if (e.NewValue as Car == null)
            {
                courierInfoTabItem.IsSelected = true;
                return;
            }
            
            (e.NewValue as Car).PropertyChanged += (s, ea) =>
            {
                applyButton.IsEnabled = resetButton.IsEnabled = true;
                applyButton2.IsEnabled = resetButton2.IsEnabled = true;
            };

            if (applyButton.IsEnabled == true)
            {
                switch (System.Windows.MessageBox.Show(LocalizationHelper.Instance["NotSavedChangesMessageText"], LocalizationHelper.Instance["Confirmation"], MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Yes:
                        DataProvider.Save();
                        break;
                    case MessageBoxResult.No:
                        DataProvider.Cancel(e.OldValue as Car);
                        break;
                }
                DisableButtons();
            }
        }

        protected override void ApplyFilter()
        {
            base.ApplyFilter();

            // An empty search leaves any current filter in place; RefreshFilter is what removes
            // it.
            string searchText = searchTextBox.Text.Trim();
            if (searchText.Length != 0)
            {
                refreshButton.IsEnabled = true;
                // Items match when the text appears anywhere, ignoring case, in any of five
                // fields; "ann" matches the name "Joanna". The filter casts every item to Courier
                // and calls IndexOf on each field.
                courierTreeView.Items.Filter = (o) => 
                {
                    Courier c = o as Courier;
                    return
                        c.CourierName.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1 ||
                        c.CourierNickName.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1 ||
                        c.Address.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1 ||
                        c.DriverLicense.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1 ||
                        c.Login.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) != -1;
                };
            }
        }

        private void searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
        }

        public event Action Added;

        /// <summary>
        /// Action names come from a menu item's Tag or from "Add" plus a toolbar image's type name;
        /// for example, Car gives "AddCar". Added is raised after every call, including unmatched
        /// actions and an AddCar that added nothing.
        /// </summary>
        void PerformUserAction(string action)
        {
            switch (action)
            {
                case "AddCourier":
                    DataProvider.Add<Courier>();
                    Refresh();
                    (courierTreeView.ItemContainerGenerator.ContainerFromItem(courierTreeView.Items[courierTreeView.Items.Count - 1]) as TreeViewItem).IsSelected = true;
                    tabStepElements[1].Focus();
                    break;
                case "AddCar":
                    // An exact type check, so only items whose runtime type is Courier qualify.
                    if (courierTreeView.SelectedItem != null && courierTreeView.SelectedItem.GetType() == typeof(Courier))
                    {
                        DataProvider.AddTo<Courier, Car>(courierTreeView.SelectedItem as Courier, null);
                        carInfoTabItem.Visibility = System.Windows.Visibility.Visible;
                        // The newly added car is taken to be the last entry in Cars.
                        carInfoTabItem.DataContext = (courierTreeView.SelectedItem as Courier).Cars.Last();
                        carInfoTabItem.IsSelected = true;
                        carInfoTabItemContainer.IsEnabled = true;
                        UpdateListHighlighting();
                        tabStepElements[2].Focus();
                    }
                    break;
            }
            if (Added != null)
                Added();
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            PerformUserAction((sender as MenuItem).Tag.ToString());
        }

        private void courierTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Cars.Last() throws on a courier without cars; the catch sets "" so the car tab
            // handler falls back to the courier tab.
            if (e.NewValue is Courier)
            {
                courierInfoTabItemContainer.IsEnabled = true;
                courierInfoTabItem.DataContext = e.NewValue;
                try
                {
                    carInfoTabItemContainer.IsEnabled = true;
                    carInfoTabItem.DataContext = (e.NewValue as Courier).Cars.Last();
                }
                catch (Exception)
                {
                    carInfoTabItem.DataContext = "";
                }
                
            }
            else
            {
                courierInfoTabItemContainer.IsEnabled = false;
                carInfoTabItemContainer.IsEnabled = false;
            }
        }

        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show(LocalizationHelper.Instance["ReplaceAllChangesMessageText"], LocalizationHelper.Instance["Question"], MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The "as" casts pass null when a tab's context is not of that type.
                DataProvider.Cancel(courierInfoTabItem.DataContext as Courier);
                DataProvider.Cancel(carInfoTabItem.DataContext as Car);
                DisableButtons();
            }
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            DataProvider.Save();
            // The save is followed by a tree reload so new or changed entries are shown.
            Refresh();
            DisableButtons();
        }

        private void courierTreeView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only after the pointer moves past the system threshold from the press
            // point on either axis; for example, with a 4-pixel threshold, a 5-pixel horizontal
            // move starts it.
            if (e.LeftButton == MouseButtonState.Pressed && isDragging == false)
	        {
		        Point position = e.GetPosition(null);
 		        if (Math.Abs(position.X - startDragPoint.X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance ||
			        Math.Abs(position.Y - startDragPoint.Y) > System.Windows.SystemParameters.MinimumVerticalDragDistance)
		        {
                    StartDrag(e);
		        }
	        }
        }

        private void courierTreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startDragPoint = e.GetPosition(null);
        }

        private void StartDrag(MouseEventArgs e)
        {
            isDragging = true;
            object dragObject = courierTreeView.SelectedItem;
            // Only Courier or Recipient items are packaged under the "inadt" format, which the
            // Drop handler reads back.
            if (dragObject is Courier || dragObject is Recipient)
            {
                DataObject dataObject = new DataObject("inadt", dragObject);
                if (dataObject != null)
                {
                    DragDropEffects dragDropEffect = DragDropEffects.None;
                    if (e.LeftButton == MouseButtonState.Pressed)
                        dragDropEffect = DragDropEffects.Link;
                    DragDrop.DoDragDrop(courierTreeView, dataObject, dragDropEffect);
                }
            }
            isDragging = false;
        }

        private void courierTreeView_Drop(object sender, DragEventArgs e)
        {
            object sourceObject = e.Data.GetData("inadt");
            // The drop target is the DataContext of the element under the pointer; only a courier
            // dropped onto a courier calls AddTo.
            object destinationObject = (e.OriginalSource as FrameworkElement).DataContext;
            if (destinationObject is Courier && sourceObject is Courier)
            {
                DataProvider.AddTo<Courier, Courier>((Courier)destinationObject, (Courier)sourceObject);
            }
        }

        private void EditableLabelControl_TextChanged(object sender, RoutedEventArgs e)
        {
            // These handlers save at once, without going through the apply button.
            DataProvider.Save();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            DataProvider.Save();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            DataProvider.Save();
        }

        protected override void RefreshFilter()
        {
            // Clears the search text, removes the tree filter and disables the refresh button.
            searchTextBox.Text = "";
            courierTreeView.Items.Filter = null;
            refreshButton.IsEnabled = false;
        }

        private void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshFilter();
        }

        private void TabStepElement_Loaded(object sender, RoutedEventArgs e)
        {
            tabStepElements.Add(sender as FrameworkElement);
        }

        private void TabStepElement_KeyDown(object sender, KeyEventArgs e)
        {
            // Return moves focus to the next registered element and wraps with the modulo; with 4
            // elements, index 3 goes to 0. A sender that is not in the list has IndexOf -1, so
            // focus goes to index 0.
            if (e.Key == Key.Return)
                    tabStepElements[(tabStepElements.IndexOf(sender as FrameworkElement) + 1) % tabStepElements.Count].Focus();
        }

        private Boolean searchTextBox_PerformSearch(object o, PerformSearchEventArgs e)
        {
            // Suggestions match only at the start of CourierName, ignoring case; "jo" matches
            // "John" but not "Mojo".
            return (e.Data as Courier).CourierName.IndexOf((o as AutoCompleteTextBox).Text, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        private void ToolBarImage_Click(object sender, RoutedEventArgs e)
        {
            PerformUserAction("Add" + (sender as ToolBarImage).SourceType.Name);
        }

        private void searchTextBox_ApplyFilter(object sender, RoutedEventArgs e)
        {
            ApplyFilter();
        }

        private void searchTextBox_RefreshFilter(object sender, RoutedEventArgs e)
        {
            RefreshFilter();
        }

        private void HighlightPicker(DatePicker picker)
        {
            // Yellow means the date falls within the next 30 days, red means it is now, past or
            // unset, and white means it is later. A null date fails both comparisons in the first
            // test and is caught by the null check. For example, today plus 10 days is yellow and
            // today plus 40 days is white.
            if (picker.SelectedDate < DateTime.Now.AddDays(30) &&
                picker.SelectedDate > DateTime.Now)
            {
                picker.Background = new SolidColorBrush(Colors.Yellow);
            }
            else if (picker.SelectedDate <= DateTime.Now || picker.SelectedDate == null)
            {
                picker.Background = new SolidColorBrush(Colors.Red);
            }
            else
                picker.Background = new SolidColorBrush(Colors.White);
            // List entries derive their background from these dates, so their bindings are
            // refreshed too.
            UpdateListHighlighting();
        }

        void UpdateListHighlighting()
        {
            textBlocks.ForEach(t =>
            {
                // UpdateTarget re-reads the Background binding, so its converter runs again even
                // without a property change notification.
                BindingExpression be = t.GetBindingExpression(TextBlock.BackgroundProperty);
                if (be != null) be.UpdateTarget();
            });
        }

        private void validTestDatePicker_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            HighlightPicker(validTestDatePicker);
        }

        private void validInsuranceDatePicker_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            HighlightPicker(validInsuranceDatePicker);
        }

        private void listTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            if (textBlocks == null) textBlocks = new List<TextBlock>();
            // Loaded can fire again for the same TextBlock, and the check keeps it from being
            // added twice.
            if (!textBlocks.Contains(sender as TextBlock)) textBlocks.Add(sender as TextBlock);
        }
    }
}
