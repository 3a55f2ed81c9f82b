/*
 * Image that works as a toolbar button. It shows an icon chosen from SourceType once ParentType is
 * set and a localized tooltip built from ClickAction and the name of SourceType. It draws at half
 * opacity when disabled and raises Click on any mouse press. Setting SourceType refreshes both the
 * tooltip and the icon, ParentType refreshes only the icon, and ClickAction refreshes only the
 * tooltip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    public class ToolBarImage : Image
    {
        public event RoutedEventHandler Click;

        private Type sourceType;
        public Type SourceType
        {
            get
            {
                return sourceType;
            }
            set
            {
                sourceType = value;
                UpdadeToolTip();
                UpdateImageSource();
            }
        }

        private Type parentType;
        public Type ParentType
        {
            get
            {
                return parentType;
            }
            set
            {
                parentType = value;
                UpdateImageSource();
            }
        }

        public ListOfType ChildTypes { get; set; }

        private ToolBarImageClickActions clickAction;
        public ToolBarImageClickActions ClickAction
        {
            get
            {
                return clickAction;
            }
            set
            {
                clickAction = value;
                UpdadeToolTip();
            }
        }

        public ToolBarImage()
        {
            ChildTypes = new ListOfType();
            // The resources are merged before FindResource so that "ImageStyle" can be found.
            this.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/DeliveryMaster.Controls;component/CommonResources.xaml", UriKind.RelativeOrAbsolute) });
            this.Style = (Style)this.FindResource("ImageStyle");
            // SourceType is set before ClickAction because the tooltip reads SourceType.Name,
            // which would fail on null when the ClickAction setter runs.
            this.SourceType = typeof(object);
            this.ClickAction = ToolBarImageClickActions.Add;
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ToolBarImage_DataContextChanged);
            this.MouseDown += new MouseButtonEventHandler(ToolBarImage_MouseDown);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            if (!this.IsEnabled)
            {
                // Opacity is updated on each render, so the dimming follows IsEnabled at the time
                // the image is drawn.
                this.Opacity = 0.5;
            }
            else
            {
                this.Opacity = 1;
            }
        }

        /// <summary>
        /// Fires for any mouse button. The sender and the MouseButtonEventArgs are passed on
        /// unchanged.
        /// </summary>
        void ToolBarImage_MouseDown(object sender, MouseButtonEventArgs e)
        {

            if (this.Click != null)
            {
                this.Click(sender, e);
            }
        }

        void ToolBarImage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void UpdateImageSource()
        {
            string baseUri = "pack://application:,,,/DeliveryMaster.Controls;component/Icons/{0}.png";

            // The plain "add" icon is used when ParentType is null or SourceType is none of the
            // listed types.
            BitmapImage bi = new BitmapImage(new Uri(string.Format(baseUri, "add")));

            if (this.ParentType == null)
            {
                this.Source = bi;
                return;
            }

            // For example, with ParentType set and SourceType Car, the icon is Icons/car_add.png.
            if (this.SourceType == typeof(Recipient))
            {
                bi = new BitmapImage(new Uri(string.Format(baseUri, "user_add")));
            }
            else if (this.SourceType == typeof(Project))
            {
                bi = new BitmapImage(new Uri(string.Format(baseUri, "folder_add")));
            }
            else if (this.SourceType == typeof(Car))
            {
                bi = new BitmapImage(new Uri(string.Format(baseUri, "car_add")));
            }
            else if (this.SourceType == typeof(CallDelivery))
            {
                bi = new BitmapImage(new Uri(string.Format(baseUri, "table_add")));
            }

            this.Source = bi;
        }

        private void UpdadeToolTip()
        {
            // The localization keys are the enum name and the short type name, for example "Add"
            // and "Car".
            ToolTipService.SetToolTip(this, LocalizationHelper.Instance[this.ClickAction.ToString()] + " " + LocalizationHelper.Instance[this.SourceType.Name]);
        }
    }
}
