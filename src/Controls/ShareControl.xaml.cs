/*
 * A share popup that either closes itself or hands the current story's Title and Link to the
 * phone's email or SMS composer. Each share choice records an analytics event first.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Tasks;
using UmengSDK;
using WPTools.Controls;

namespace brimetor.Controls {
    public partial class SocialShareControl : UserControl {
        public SocialShareControl() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The caller sets this and Title before showing the control; the email body is this alone,
        /// while the SMS body joins Title and this.
        /// </summary>
        public string Link { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Cancel only removes this control from the popup host and sends nothing.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            PopupManager.CloseMeAsPopup(this);
        }

        private void SendEmail_Click(object sender, RoutedEventArgs e) {
            UmengAnalytics.onEvent("share_story", "email");
            var task = new EmailComposeTask {
                Subject = "转:" + this.Title + "(财经新闻)",
                Body = this.Link
            };
            task.Show();
        }

        private void SendSMS_Click(object sender, RoutedEventArgs e) {
            UmengAnalytics.onEvent("share_story", "sms");
            var task = new SmsComposeTask {
                Body = this.Title + " " + this.Link
            };
            task.Show();
        }

    }
}
