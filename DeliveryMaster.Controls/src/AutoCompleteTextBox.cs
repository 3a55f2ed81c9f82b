/*
 * Extends TextBox with a popup ListBox of matches that OnTextChanged fills as the user types. With
 * ItemsSource set, it filters the items locally through PerformSearch. Without it, the handler
 * gets the text and fills the list through SetDirectSearchResults. The settingText flag stops the
 * text that ShowSelectedItem writes from starting a new search. OpenList opens the popup only
 * while focus is in the box. Pick closes the list, writes SelectedItem and its display text, and
 * raises ApplyFilter.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// A text box with a drop-down list of matches. With ItemsSource set, PerformSearch is raised for
    /// each item (Data = the item) and the items it accepts are listed; without it, PerformSearch is
    /// raised once with the typed text and the handler hands the results to SetDirectSearchResults.
    /// Selecting an item in the list sets SelectedItem; picking it (Enter or a click) also closes the
    /// list and raises ApplyFilter, as Enter in the box does. Clearing the text raises RefreshFilter.
    /// </summary>
    public class AutoCompleteTextBox : TextBox
    {
        /// <summary>
        /// Binds two-way by default, so a bound source receives the picked item. Each change of
        /// value, whether from code, a binding or the list, rewrites the box's text through
        /// ShowSelectedItem.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(AutoCompleteTextBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (o, e) => ((AutoCompleteTextBox)o).ShowSelectedItem()));

        private readonly Popup popup;
        private readonly ListBox listBox;
        /// <summary>
        /// True only while ShowSelectedItem writes Text, so OnTextChanged ignores that write
        /// instead of searching for the item's own display text.
        /// </summary>
        private bool settingText;

        public AutoCompleteTextBox()
        {
            listBox = new ListBox { MaxHeight = 200 };
            // Pick runs later through the dispatcher, after this mouse-up has been handled, and
            // reads listBox.SelectedItem at that time. Pick does nothing when no item is selected.
            listBox.PreviewMouseLeftButtonUp += (s, e) => Dispatcher.BeginInvoke(new Action(() => Pick(listBox.SelectedItem)));
            listBox.KeyDown += ListBox_KeyDown;
            listBox.SelectionChanged += (s, e) =>
            {
                // Moving through the list already updates SelectedItem, and through its callback
                // the box text, without closing the list or raising ApplyFilter. A cleared
                // selection (null) leaves SelectedItem unchanged.
                if (listBox.SelectedItem != null)
                {
                    SetCurrentValue(SelectedItemProperty, listBox.SelectedItem);
                }
            };
            // StaysOpen false lets a click outside the popup close it, and Placement Bottom puts
            // the list under the box.
            popup = new Popup { Child = listBox, PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
        }

        public event PerformSearchDelegate PerformSearch;

        public event RoutedEventHandler ApplyFilter;

        public event RoutedEventHandler RefreshFilter;

        public IEnumerable ItemsSource { get; set; }

        /// <summary>The property of an item shown in the list and in the box once picked.</summary>
        public string DisplayMemberPath
        {
            get { return listBox.DisplayMemberPath; }
            set { listBox.DisplayMemberPath = value; }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>Lists the given results; an observable collection filled later shows as it fills.</summary>
        public void SetDirectSearchResults(IEnumerable results)
        {
            listBox.ItemsSource = results;
            OpenList();
        }

        /// <summary>Closes the list and forgets its selection, before the box is focused from code.</summary>
        public void ResetFocusState()
        {
            popup.IsOpen = false;
            listBox.SelectedIndex = -1;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Text set by code or bindings while focus is elsewhere starts no search, and neither
            // does text written by ShowSelectedItem.
            if (settingText || !IsKeyboardFocusWithin)
            {
                return;
            }
            // Emptying the box closes the list and raises RefreshFilter instead of searching.
            if (Text.Length == 0)
            {
                popup.IsOpen = false;
                Raise(RefreshFilter);
                return;
            }
            if (PerformSearch == null)
            {
                return;
            }
            if (ItemsSource != null)
            {
                // Each item goes to PerformSearch as Data, and a true answer keeps it. For
                // example, 3 items with 2 accepted list 2. ToList runs the handler once per item
                // here, rather than each time the ListBox enumerates.
                listBox.ItemsSource = ItemsSource.Cast<object>().Where(item => PerformSearch(this, new PerformSearchEventArgs { Data = item })).ToList();
                OpenList();
            }
            else
            {
                // The handler's return value is unused in this mode. The list changes only when
                // the handler calls SetDirectSearchResults.
                PerformSearch(this, new PerformSearchEventArgs { Data = Text });
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Down && popup.IsOpen && listBox.Items.Count > 0)
            {
                // Min stops at the last item. With no selection (-1), the first Down selects index
                // 0.
                listBox.SelectedIndex = Math.Min(listBox.SelectedIndex + 1, listBox.Items.Count - 1);
                // Focus moves into the list item so that further arrow keys and Enter reach the
                // ListBox and ListBox_KeyDown. The container is null when it has not been
                // generated yet.
                ListBoxItem item = listBox.ItemContainerGenerator.ContainerFromIndex(listBox.SelectedIndex) as ListBoxItem;
                if (item != null)
                {
                    item.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                // Enter picks the highlighted item only when the list is open. Otherwise it raises
                // ApplyFilter with the current SelectedItem.
                if (popup.IsOpen && listBox.SelectedItem != null)
                {
                    Pick(listBox.SelectedItem);
                }
                else
                {
                    Raise(ApplyFilter);
                }
            }
            else if (e.Key == Key.Escape)
            {
                popup.IsOpen = false;
            }
        }

        private void ListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The key is marked handled even when there is no selection and Pick returns at
                // once.
                Pick(listBox.SelectedItem);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                popup.IsOpen = false;
                // Focus goes back to the text box so typing can continue.
                Focus();
            }
        }

        private void OpenList()
        {
            if (IsKeyboardFocusWithin)
            {
                // Makes the list at least as wide as the box.
                popup.MinWidth = ActualWidth;
                popup.IsOpen = true;
            }
        }

        private void Pick(object item)
        {
            if (item == null)
            {
                return;
            }
            popup.IsOpen = false;
            SetCurrentValue(SelectedItemProperty, item);
            ShowSelectedItem();
            Focus();
            // Puts the caret after the display text just written.
            CaretIndex = Text.Length;
            Raise(ApplyFilter);
        }

        private void ShowSelectedItem()
        {
            object item = SelectedItem;
            // A null SelectedItem clears the text only when the property is data-bound, as when
            // the bound source resets to null. An unbound null leaves the typed text as it is.
            if (item == null && !BindingOperations.IsDataBound(this, SelectedItemProperty))
            {
                return;
            }
            object value = item;
            if (item != null && !String.IsNullOrEmpty(DisplayMemberPath))
            {
                // DisplayMemberPath is looked up as one public property name on the item's runtime
                // type. For example, "ClientName" on a Client shows its ClientName. A name the
                // type lacks falls back to the item itself, shown through ToString.
                System.Reflection.PropertyInfo property = item.GetType().GetProperty(DisplayMemberPath);
                value = property == null ? item : property.GetValue(item, null);
            }
            settingText = true;
            // Convert.ToString gives an empty string for null, so a bound null empties the box.
            Text = Convert.ToString(value);
            settingText = false;
        }

        private void Raise(RoutedEventHandler handler)
        {
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }
        }
    }
}
