/*
 * Base control that adds a FrameWidth dependency property and a DataProvider, plus empty virtual
 * hooks (buttons, filter, frame width) for derived controls to fill in.
 */
using System.Windows;
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    public class FramedControlBase : CommonControlBase
    {
        /// <summary>
        /// Defaults to 120. On a change, values below 80 are raised to 80 before SetFrameWidth is
        /// called, so setting 50 calls SetFrameWidth(80) while FrameWidth itself still reads 50.
        /// The default alone does not run the callback.
        /// </summary>
        public static readonly DependencyProperty FrameWidthProperty =
            DependencyProperty.Register("FrameWidth", typeof(double), typeof(FramedControlBase),
                new PropertyMetadata(120.0,
                    new PropertyChangedCallback((o, dpa) =>
                    {
                        if (dpa.NewValue != null)
                        {
                            var frmControl = o as FramedControlBase;
                            var val = (double)dpa.NewValue;

                            if (val < 80.0)
                            {
                                val = 80.0;
                            }

                            frmControl.SetFrameWidth(val);
                        }
                    })));

        public double FrameWidth
        {
            get { return (double)GetValue(FrameWidthProperty); }
            set { SetValue(FrameWidthProperty, value); }
        }
        public IDataProvider DataProvider { get; set; }

        protected virtual void DisableButtons()
        {
        }

        protected virtual void RefreshFilter()
        { 
        }

        protected virtual void ApplyFilter() 
        { 
        }

        /// <summary>
        /// Empty here; derived controls override it to apply the clamped width.
        /// </summary>
        protected virtual void SetFrameWidth(double newValue)
        {
        }
    }
}
