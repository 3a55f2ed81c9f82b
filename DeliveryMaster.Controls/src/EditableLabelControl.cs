using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// A label that turns into a text box on double click (or once loaded, with BeginEditAfterLoad).
    /// Enter commits the text and raises TextChanged, as leaving the box with a changed text does; Escape cancels.
    /// </summary>
    public class EditableLabelControl : UserControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(EditableLabelControl),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly TextBlock label = new TextBlock();
        private readonly TextBox editor = new TextBox { MinWidth = 80 };
        private bool beginEditAfterLoad;

        public EditableLabelControl()
        {
            label.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });
            label.MouseLeftButtonDown += (s, e) =>
            {
                if (e.ClickCount == 2)
                {
                    BeginEdit();
                }
            };
            editor.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Return)
                {
                    EndEdit(true, true);
                }
                else if (e.Key == Key.Escape)
                {
                    EndEdit(false, false);
                }
            };
            editor.LostKeyboardFocus += (s, e) => EndEdit(true, false);
            Content = label;
            Loaded += (s, e) =>
            {
                if (beginEditAfterLoad)
                {
                    beginEditAfterLoad = false;
                    BeginEdit();
                }
            };
        }

        public event RoutedEventHandler TextChanged;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>Starts editing as soon as the control is loaded (at once if it already is).</summary>
        public bool BeginEditAfterLoad
        {
            get { return beginEditAfterLoad; }
            set
            {
                beginEditAfterLoad = value && !IsLoaded;
                if (value && IsLoaded)
                {
                    BeginEdit();
                }
            }
        }

        private void BeginEdit()
        {
            editor.Text = Text;
            Content = editor;
            // The editor can take the focus once it is laid out.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                editor.Focus();
                editor.SelectAll();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void EndEdit(bool commit, bool confirmed)
        {
            if (Content != editor)
            {
                return;
            }
            Content = label;
            if (commit && (confirmed || editor.Text != Text))
            {
                Text = editor.Text;
                if (TextChanged != null)
                {
                    TextChanged(this, new RoutedEventArgs());
                }
            }
        }
    }
}
