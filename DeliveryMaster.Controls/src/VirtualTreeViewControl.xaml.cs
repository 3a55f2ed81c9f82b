// ==============================================================================
//
// This provides functionality for a virtual treeview with lazy loading based upon the 
// scroll bar position of the custom control(s). 
//
// ==============================================================================


using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;

namespace DeliveryMaster.Controls
{
    #region DELEGATES

    public class ItemSizeChangedEventArgs : EventArgs
    {
        public double NewItemHeight { get; set; }
    }

    public class WayBillChangedEventArgs : EventArgs
    {
        public int WayBillID { get; set; }
    }

    public class CallDeliveryEventArgs : EventArgs
    {
        public int CallDeliveryID { get; set; }
    }
    #endregion

    /// <summary>
    /// A Virtual TreeView Control with Lazy Loading capabilities.
    /// </summary>
    public partial class VirtualTreeViewControl : System.Windows.Controls.UserControl
    {

        #region EVENTS 

        public event ScrollPositionChangedHandler ScrollPositionChanged;
        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;
        public event RoutedEventHandler ExpandSelectItem;
        public event ItemHeightChangedEventHandler ItemHeightChanged;
        #endregion

        #region PROPERTIES 

        /// <summary>
        /// Gets the number of visible tree view items any given time.
        /// </summary>
        public int VisibleItemCount
        {
            get
            {
                CalculateVisualItemCount();
#if DEBUG
                Debug.WriteLine("DEBUG: " + string.Format("VisibleItemCount = {0}", takeItems));
#endif
                return takeItems;
            }
        }

        /// <summary>
        /// Gets or sets the total number of items in the source.
        /// </summary>
        public double VirtualItemCount
        {
            get { return this.virtualItemCount; }
            set 
            { 
                this.virtualItemCount = value;
                // On asignment of this property we will want to calulate the Maximum allowable scroll value.
                this.virtualScrollBar.Maximum = value - this.VisibleItemCount;
            }
        }
        
        /// <summary>
        /// SelectedItem binding support.
        /// </summary>
        public new object SelectedItem
        {
            get { return this.virtualTreeView.SelectedItem; }
        }

        /// <summary>
        /// Needed to forward to item evaluation in host window.
        /// </summary>
        public new ItemCollection Items
        {
            get { return this.virtualTreeView.Items; }
        }

        /// <summary>
        /// Needed to forward to item evaluation in host window.
        /// </summary>
        public new ItemContainerGenerator ItemContainerGenerator
        {
            get { return this.virtualTreeView.ItemContainerGenerator; }
        }

        /// <summary>
        /// Binds the Virtual TreeView control to an ItemSource collection.
        /// </summary>
        public new System.Collections.IEnumerable ItemsSource
        {
            get { return this.virtualTreeView.ItemsSource; }
            set { this.virtualTreeView.ItemsSource = value; }
        }

        /// <summary>
        /// Gets the current scroll position.
        /// </summary>
        public double CurrentScrollPosition
        {
            get
            {
                return this.virtualScrollBar.Value;
            }
        }
        
        /// <summary>
        /// Tracks and sets the current active tree view item height.
        /// + 0.2 for the block focus border
        /// </summary>
        public double ItemHeight { get; private set; }

        #endregion

        int takeItems = 0;
        double lastHeight;
        double virtualItemCount;
        bool populating = false;
        /// <summary>
        /// Track the current selected item here for edge case infinite selects.
        /// </summary>
        object selectedItem = null;

        /// <summary>
        /// Initializes a new instance of the VirtualTreeViewControl class.
        /// </summary>
        public VirtualTreeViewControl()
        {
            // Press on ahead.
            ItemHeight = 17.2;

            InitializeComponent();

            this.virtualScrollBar.Minimum = 0.0;
            
            // Event handleing subscriptions.
            this.SizeChanged += VirtualTreeViewControl_SizeChanged;
            this.Loaded += VirtualTreeViewControl_Loaded;
            // Selected item change event.
            this.virtualTreeView.SelectedItemChanged += virtualTreeView_SelectedItemChanged;
            // Fire on key down, also when already handled: cannot allow arrow keys to navigate
            // Expand any TreeViewItem prior to control up down movment is within a TreeView
            this.virtualTreeView.AddHandler(KeyDownEvent, new KeyEventHandler(virtualTreeView_KeyDown), true);

            // Fire on mouse wheel, also when already handled: the wheel moves the selection
            // and scrolls the virtual source at the edges.
            this.virtualTreeView.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(virtualTreeView_MouseWheel), true);      
        }

        private void SelectIndexedItem(int index)
        {
            this.Dispatcher.BeginInvoke(new Action(() => 
            {
                TreeViewItem jumpTo = this.virtualTreeView.ItemContainerGenerator.ContainerFromIndex(index) as TreeViewItem;
                if (jumpTo != null)
                {
                    jumpTo.IsSelected = true;
                    jumpTo.Focus();
                    jumpTo.BringIntoView();
                }
            }));
        }

        private void virtualTreeView_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int index = this.virtualTreeView.Items.IndexOf(this.virtualTreeView.SelectedItem);

            if (index == -1)
                return;
            
            // Scroll up
            if(e.Delta > 0)
            {                
                if (this.virtualTreeView.SelectedItem == this.virtualTreeView.Items[0])
                {
                    this.SafeScrollChangeValue(-1);
                    this.RepopulateTreeView();
                    this.SelectIndexedItem(0);
                }
                else
                {
                    if (index > 0)
                        this.SelectIndexedItem(index - 1);
                }
            }
            else // Scroll down
            {
                if (this.virtualTreeView.SelectedItem == this.virtualTreeView.Items[LastItemIndex])
                {
                    this.SafeScrollChangeValue(1);
                    this.RepopulateTreeView();
                    this.SelectIndexedItem(LastItemIndex);
                }
                else
                {
                    if(index < LastItemIndex)
                        this.SelectIndexedItem(index + 1);
                }
            }
        }

        private int LastItemIndex {
            get
            {
                return (Math.Min(this.VisibleItemCount, this.virtualTreeView.Items.Count)) - 1;
            }
        }

        private void virtualTreeView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {          
            if(e.Key == Key.Down && LastItemIndex >= 0 &&
                this.virtualTreeView.SelectedItem == this.virtualTreeView.Items[LastItemIndex])
            {
                e.Handled = true;
                this.SafeScrollChangeValue(1);
                this.RepopulateTreeView();
                this.SelectIndexedItem(LastItemIndex);
            }
            else if (e.Key == Key.Up && this.virtualTreeView.Items.Count > 0 &&
                this.virtualTreeView.SelectedItem == this.virtualTreeView.Items[0])
            {
                e.Handled = true;
                this.SafeScrollChangeValue(-1);
                this.RepopulateTreeView();
                this.SelectIndexedItem(0);
            }
            else if (e.Key == Key.Next)
            {
                e.Handled = true;
                if (this.virtualTreeView.SelectedItem == this.virtualTreeView.Items[LastItemIndex])
                {
                    this.SafeScrollChangeValue(this.VisibleItemCount);
                    this.RepopulateTreeView();
                }
                this.SelectIndexedItem(LastItemIndex);
            }
            else if (e.Key == Key.Prior)
            {
                e.Handled = true;
                if (this.virtualTreeView.SelectedItem == this.virtualTreeView.Items[0])
                {
                    this.SafeScrollChangeValue(this.VisibleItemCount  * -1);
                    this.RepopulateTreeView();
                }
                this.SelectIndexedItem(0);
            }
            else if (e.Key == Key.Home)
            {
                e.Handled = true;
                ScrollTop();
            }
            else if (e.Key == Key.End)
            {
                e.Handled = true;
                ScrollEnd();
            }
        }

        private void virtualTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.SelectedItemChanged != null)
                this.SelectedItemChanged(this, e);
        }

        private void CalculateVisualItemCount()
        {
            this.takeItems = Convert.ToInt32(lastHeight / ItemHeight);
        }

        /// <summary>
        /// Calculate each their new maximums and reload the item source.
        /// </summary>
        private void CalculateMetricsAndRepopulate()
        {
            lastHeight = this.ActualHeight;
            CalculateVisualItemCount();
            this.virtualScrollBar.Maximum = this.VirtualItemCount - this.VisibleItemCount;
            RepopulateTreeView();
        }

        private void AssignTreeViewItemSizeChanged()
        {
            var tvi = ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
            if (tvi != null)
            {
                tvi.SizeChanged -= tvi_SizeChanged;
                tvi.SizeChanged += tvi_SizeChanged;
            }
        }

        private void tvi_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculateItemHeightMetricsAndRepopulate(sender as TreeViewItem);
        }

        private void CalculateItemHeightMetricsAndRepopulate(TreeViewItem tvi)
        {
            if (tvi.ActualHeight != 0 &&
                tvi.ActualHeight + 0.2 != ItemHeight)
            {
                ItemHeight = (tvi.ActualHeight > 0) ? tvi.ActualHeight : 17;
                ItemHeight += 0.2;

                int selectIndex = virtualTreeView.Items.IndexOf(tvi.DataContext);

                CalculateMetricsAndRepopulate();

                if (ItemHeightChanged != null)
                    ItemHeightChanged(tvi, new ItemSizeChangedEventArgs() { NewItemHeight = ItemHeight });

                if (selectIndex != -1 && tvi.IsExpanded)
                {
                    TreeViewItem jumpTo = this.ItemContainerGenerator.ContainerFromIndex(selectIndex) as TreeViewItem;
                    if (jumpTo != null)
                    {
                        jumpTo.IsExpanded = true;
                    }
                }
            }
        }

        void VirtualTreeViewControl_Loaded(object sender, RoutedEventArgs e)
        {
            CalculateMetricsAndRepopulate();
        }

        /// <summary>
        /// Tracks font size changes of the TreeViewItem elements of the ItemSource.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Track and set ItemHeight to the correct size dependent upon Font Size selection(s).
            if (e.Property.Name == "FontSize" && this.Items != null)
            {
                // Sizing subscriptions.
                if (this.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    AssignTreeViewItemSizeChanged();
                }
                else
                {
                    this.ItemContainerGenerator.StatusChanged += (s, ea) =>
                    {
                        if (this.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                        {
                            AssignTreeViewItemSizeChanged();
                        }
                    };
                }
            }
        }

        private void VirtualTreeViewControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {     
            if (lastHeight != 0 && this.ActualHeight != lastHeight)
            {
                CalculateMetricsAndRepopulate();
            }
        }

        private void virtualScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            if (populating) return;

            RepopulateTreeView();
        }

        private void RepopulateTreeView()
        {
            populating = true;

            // On lossof SelectedItem, restore.
            selectedItem = (virtualTreeView.SelectedItem != null) ? virtualTreeView.SelectedItem : selectedItem;

            // Retrieve the present IsExpanded state of the selected tree view item
            bool isExpanded = false;
            if(selectedItem != null)
            {
                var sFind = virtualTreeView.ItemContainerGenerator.ContainerFromItem(selectedItem) as TreeViewItem;
                if(sFind != null)
                    isExpanded = sFind.IsExpanded;
            }

            if (ScrollPositionChanged != null)
                ScrollPositionChanged(this, new ScrollPositionChangedEventArgs() { CurrentPosition = virtualScrollBar.Value, TakeItems = this.takeItems });

            if (selectedItem != null)
            {
                // Restore  state
                var sFind = virtualTreeView.ItemContainerGenerator.ContainerFromItem(selectedItem) as TreeViewItem;
                if (sFind != null)
                {
                    sFind.IsExpanded = isExpanded;
                    sFind.IsSelected = true;
                }
            }

            populating = false;
        }

        private void SafeScrollChangeValue(int add)
        {
            if ((add < 0 && (virtualScrollBar.Value + add) >= 0) ||
                (add > 0 && (virtualScrollBar.Value + add) <= virtualScrollBar.Maximum))
                virtualScrollBar.Value += add;

            if (add > 0 && (virtualScrollBar.Value + add) > virtualScrollBar.Maximum)
                virtualScrollBar.Value = virtualScrollBar.Maximum;

            if (add < 0 && (virtualScrollBar.Value + add) < 0)
                virtualScrollBar.Value = 0;
        }

        private void virtualScrollBar_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                SafeScrollChangeValue(-1);
            }
            else
            {
                SafeScrollChangeValue(1);
            }
            RepopulateTreeView();
        }

        public void Repopulate()
        {
            RepopulateTreeView();
        }

        /// <summary>
        /// Scroll to the end of the DataSource.
        /// </summary>
        public void ScrollEnd()
        {
            virtualScrollBar.Value = virtualScrollBar.Maximum;
            RepopulateTreeView();
            if (this.SelectedItem != null)
                SelectIndexedItem(VisibleItemCount - 1);
        }

        /// <summary>
        /// Scroll to the begining of the DataSource.
        /// </summary>
        public void ScrollTop()
        {
            virtualScrollBar.Value = 0;
            RepopulateTreeView();
            if(this.SelectedItem != null)
                SelectIndexedItem(0);
        }

        private void SelectExpandItem(TreeViewItem tvi)
        {
            var select = tvi.ItemContainerGenerator.ContainerFromIndex(tvi.Items.Count-1) as TreeViewItem;
            if (select != null)
            {
                select.IsSelected = true;
                //Needed for hierarchichal view - really fiddly as it is.
                if (ExpandSelectItem != null)
                {
                    this.ExpandSelectItem(select, null);
                    select.BringIntoView();
                }
            }
        }

        /// <summary>
        /// Expand a particular TreeViewItem with option to select its LastChild item.
        /// </summary>
        public void ExpandItem(object item, bool selectLastChild)
        {
            var tvi = this.virtualTreeView.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

            if (tvi != null)
            {
                tvi.IsExpanded = true;

                if (selectLastChild)
                {
                    if (tvi.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                        SelectExpandItem(tvi);
                    else
                    {
                        tvi.ItemContainerGenerator.StatusChanged += (s, ea) =>
                        {
                            if (tvi.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                            {
                                SelectExpandItem(tvi);                                
                            }
                        };
                    }
                }
            }
        }

        public static Visual GetDescendantByType(Visual element, Type type) 
        {
            if (element == null) 
                return null;
            if (element.GetType() == type) 
                return element;
            Visual foundElement = null;
            if (element is FrameworkElement) 
                (element as FrameworkElement).ApplyTemplate();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element);
            i++) 
            { 
                foundElement = GetDescendantByType(VisualTreeHelper.GetChild(element, i) as Visual, type);
                if (foundElement != null)
                    break;
            }
            return foundElement;
        }

        /// <summary>
        /// Dynamically return the next TreeViewItem parent by Actual traversal of the visual tree.
        /// </summary>
        public TreeViewItem GetParentTreeViewItem(DependencyObject item)
        {
            if (item != null)
            {
                DependencyObject _parent = VisualTreeHelper.GetParent(item);

                return (_parent as TreeViewItem) ?? GetParentTreeViewItem(_parent);
            }
            return null;
        }
    }
}
