using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// Base of the tab controls: whether the tab is shown, and the branch settings the main window
    /// binds on every tab.
    /// </summary>
    public class CommonControlBase : UserControl
    {
        public static readonly DependencyProperty IsCentralProperty =
            DependencyProperty.Register("IsCentral", typeof(bool), typeof(CommonControlBase), new PropertyMetadata(false));

        public static readonly DependencyProperty BranchListProperty =
            DependencyProperty.Register("BranchList", typeof(IEnumerable<Branch>), typeof(CommonControlBase));

        public bool IsCentral
        {
            get { return (bool)GetValue(IsCentralProperty); }
            set { SetValue(IsCentralProperty, value); }
        }

        public IEnumerable<Branch> BranchList
        {
            get { return (IEnumerable<Branch>)GetValue(BranchListProperty); }
            set { SetValue(BranchListProperty, value); }
        }

        public bool IsSelected { get; set; }
    }
}
