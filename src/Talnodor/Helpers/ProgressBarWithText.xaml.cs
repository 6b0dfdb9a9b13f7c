/*
 * Shows a line of text over an indeterminate progress bar. Both are bound to the control's own
 * ShowProgress and Text dependency properties, which default to false and an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace Talnodor.Helpers
{
    public partial class ProgressBarWithText : UserControl
    {
        public static readonly DependencyProperty ShowProgressProperty = DependencyProperty.Register(
                "ShowProgress",
                typeof(bool),
                typeof(ProgressBarWithText),
                new PropertyMetadata(false)
            );


        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
                "Text",
                typeof(string),
                typeof(ProgressBarWithText),
                new PropertyMetadata("")
            );

        public ProgressBarWithText()
        {
            InitializeComponent();
            // Pointing the inner panel, rather than the control itself, at the control leaves the
            // control's inherited DataContext free for bindings a page sets on it.
            this.stackPanel.DataContext = this;
        }

        public bool ShowProgress
        {
            get
            {
                return (bool)GetValue(ShowProgressProperty);
            }
            set
            {
                SetValue(ShowProgressProperty, value);
            }
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
    }
}
