/*
 * Extension helpers for story text and display. They strip tags from HTML, wrap an HTML fragment
 * in a styled page, test whether a flick is horizontal, turn a Unix-seconds timestamp into local
 * time, and show a white toast on a page.
 */
using System;
using System.Text.RegularExpressions;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;

namespace brimetor {
    public static class Helpers {
        private static RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace;
        /// <summary>
        /// Lazily matches from each '&lt;' to the nearest following '&gt;'. Because '.' excludes
        /// newline, a tag split across lines is left in place.
        /// </summary>
        private static Regex reg = new Regex("<.*?>", options);

        public static string StripHtmlTags(this string html) {
            return reg.Replace(html, string.Empty);
        }

        /// <summary>
        /// In the format string, {0} is the viewport meta and {4} the image style inside head, {1}
        /// the body HTML, {2} the text colour and {3} the background. A trailing 72-pixel spacer
        /// leaves empty room below the content.
        /// </summary>
        public static string ConvertHtml(this string html, string fontColor, string backgroundColor) {
            string head = @"<style type='text/css'>img {max-width:420px !important;height: auto !important;display:block;}</style>";
            string format = @"<head>{0}{4}</head><body style='font-size:20px;line-height:32px;margin:0px;padding:0px;background-color:{3};'><div id='pageWrapper' style='width:100%; color:{2}; background-color:{3}'>{1}</div><div style='height:72px;'>&nbsp;</div></body>";

            var viewport = @"<meta name='viewport' content='width=device-width, initial-scale=1.0, minimum-scale=1.0, maximum-scale=1.0, user-scalable=no' />";
            return string.Format(format, viewport, html, fontColor, backgroundColor, head);
        }

        public static bool IsHorizontalFlick(this FlickGestureEventArgs e) {
            return e.Direction == System.Windows.Controls.Orientation.Horizontal;
        }

        /// <summary>
        /// The epoch value has Kind Unspecified, which ToLocalTime treats as UTC: timestamp 86400
        /// gives one day after the epoch in UTC, shifted to the device's time zone.
        /// </summary>
        public static DateTime ConvertTimestampToDateTime(long timestamp) {
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            dtDateTime = dtDateTime.AddSeconds(timestamp);

            dtDateTime = dtDateTime.ToLocalTime();
            return dtDateTime;
        }
    }

    public static class PageMessageHelper {
        public static void ToastMessage(this PhoneApplicationPage page, string msg) {
            var toast = new ToastPrompt() {
                Message = msg,
                FontSize = 20,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                Foreground =  new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White)
            };
            toast.Show();
        }
    }
}
