/*
 * Keeps clientNameTextBox showing the client name of the CallDelivery used as DataContext. On each
 * DataContext change, the control moves its PropertyChanged subscription from the old delivery to
 * the new one. It then runs the handler once as if ClientID had changed, so the box is filled at
 * once. After that, every ClientID change refreshes the name, or clears it when Client is null.
 */
using System.Data.Objects.DataClasses;
using System.Windows;
using System.Windows.Controls;
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// Interaction logic for OrderDeliveryControl.xaml
    /// </summary>
    public partial class OrderDeliveryControl : UserControl
    {
        public OrderDeliveryControl()
        {
            InitializeComponent();
            DataContextChanged += new DependencyPropertyChangedEventHandler(OrderDeliveryControl_DataContextChanged);
        }

        private void OrderDeliveryControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the old delivery stops it from writing its client name into this
            // control after it has been replaced.
            if (e.OldValue is CallDelivery)
                (e.OldValue as CallDelivery).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OrderDeliveryControl_PropertyChanged);
            if (e.NewValue is CallDelivery)
            {
                (e.NewValue as CallDelivery).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OrderDeliveryControl_PropertyChanged);
                OrderDeliveryControl_PropertyChanged(e.NewValue, new System.ComponentModel.PropertyChangedEventArgs("ClientID"));
            }
        }

        private void OrderDeliveryControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ClientID")
            {
                if ((sender as CallDelivery).Client != null)
                {
                    this.clientNameTextBox.Text = (sender as CallDelivery).Client.ClientName;
                }
                else
                    this.clientNameTextBox.Text = "";
            }
        }
    }
}
