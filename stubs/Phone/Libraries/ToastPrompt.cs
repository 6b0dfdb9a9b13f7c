// Stand-in for Coding4Fun's ToastPrompt: showing the toast prints its message.
using System.Windows;
using System.Windows.Media;

namespace Coding4Fun.Phone.Controls {
    public class ToastPrompt {
        public string Message { get; set; }

        public double FontSize { get; set; }

        public TextWrapping TextWrapping { get; set; }

        public SolidColorBrush Foreground { get; set; }

        public void Show() {
            System.Console.WriteLine("toast: " + this.Message);
        }
    }
}
