/*
 * Attached properties that report whether a DataGrid is editing. Setting ProcessIsInEditMode to
 * true hooks three grid events, which write the read-only IsInEditMode through its private key.
 * BeginningEdit sets it to true, and CellEditEnding and RowEditEnding set it to false. Setting
 * ProcessIsInEditMode to false unhooks them and leaves IsInEditMode at its last value.
 */
using System.Windows;
using System.Windows.Controls;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// Tells whether a DataGrid has a cell or row under edit. Set ProcessIsInEditMode="True" on the
    /// grid to track it: IsInEditMode is true from BeginningEdit to the end of the edit.
    /// </summary>
    public static class DataGridIsInEditModeTracker
    {
        public static readonly DependencyProperty ProcessIsInEditModeProperty =
            DependencyProperty.RegisterAttached("ProcessIsInEditMode", typeof(bool), typeof(DataGridIsInEditModeTracker),
                new PropertyMetadata(false, OnProcessIsInEditModeChanged));

        /// <summary>
        /// Only this class holds the key, so other code can read IsInEditMode but cannot set it.
        /// </summary>
        private static readonly DependencyPropertyKey IsInEditModePropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsInEditMode", typeof(bool), typeof(DataGridIsInEditModeTracker), new PropertyMetadata(false));

        /// <summary>
        /// The public handle used for reading and for bindings. Calling SetValue with it alone
        /// fails, because the property is read-only.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty = IsInEditModePropertyKey.DependencyProperty;

        public static bool GetProcessIsInEditMode(DataGrid grid)
        {
            return (bool)grid.GetValue(ProcessIsInEditModeProperty);
        }

        public static void SetProcessIsInEditMode(DataGrid grid, bool value)
        {
            grid.SetValue(ProcessIsInEditModeProperty, value);
        }

        public static bool GetIsInEditMode(DataGrid grid)
        {
            return (bool)grid.GetValue(IsInEditModeProperty);
        }

        private static void OnProcessIsInEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The attached property can be set on any element, but only a DataGrid is tracked.
            // Other elements are ignored.
            DataGrid grid = d as DataGrid;
            if (grid == null)
            {
                return;
            }
            // Handlers are removed before being added, so setting true twice still attaches each
            // one once. Removing a handler that was never attached does nothing.
            grid.BeginningEdit -= Grid_BeginningEdit;
            grid.CellEditEnding -= Grid_CellEditEnding;
            grid.RowEditEnding -= Grid_RowEditEnding;
            if ((bool)e.NewValue)
            {
                grid.BeginningEdit += Grid_BeginningEdit;
                grid.CellEditEnding += Grid_CellEditEnding;
                grid.RowEditEnding += Grid_RowEditEnding;
            }
        }

        private static void Grid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            ((DataGrid)sender).SetValue(IsInEditModePropertyKey, true);
        }

        /// <summary>
        /// Fires when a cell edit is committed and also when it is cancelled, so either outcome
        /// ends the tracked edit.
        /// </summary>
        private static void Grid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            ((DataGrid)sender).SetValue(IsInEditModePropertyKey, false);
        }

        /// <summary>
        /// Clears the flag when a whole row edit ends, committed or cancelled.
        /// </summary>
        private static void Grid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            ((DataGrid)sender).SetValue(IsInEditModePropertyKey, false);
        }
    }
}
