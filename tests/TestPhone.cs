/*
 * Sets up one launch of the app for a test: it clears the isolated settings unless told not to,
 * writes the feed and index table into a fresh temporary directory, serves them with a NewsServer
 * on a free local port, and routes web requests there through the default proxy. It then marks the
 * network available, makes message boxes answer OK, captures console output, creates App and
 * raises Launching. Open and Run drive the frame's dispatcher until idle. Parallel tests are off
 * because these settings are shared process-wide.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using FeedServer;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace brimetor.Tests {
    /// <summary>
    /// One start of the app on the stand-in phone: an empty store, a stand-in server serving the
    /// data the test makes, the network on, what the phone shows captured, and App launched.
    /// </summary>
    public sealed class TestPhone : IDisposable {
        /// <summary>
        /// Stories spread over today and two and three weekdays back; a is a priority 1 headline
        /// with a cover, English text and six paragraphs, and c has an empty picture list.
        /// </summary>
        public static readonly string DefaultStories = Feed(
            Story("a", 0, 9, "1", "news", "{\"cover\":\"a.jpg\"}", true, 6),
            Story("b", 0, 8, "11", "analysis"),
            Story("c", 0, 7, "5", "news", "[]"),
            Story("d", 2, 9, "5", "column"),
            Story("f", 2, 8, "5", "news"),
            Story("e", 3, 9, "5", "news"));

        public static readonly string DefaultIndexes = IndexRow("Dow Jones Industrial Average", "0.35")
            + IndexRow("FTSE 100 Index", "0.16") + IndexRow("Shanghai Composite Index", "-0.50") + IndexRow("Hang Seng Index", "0.00");

        private readonly TextWriter _Console = Console.Out;
        private readonly StringWriter _Shown = new StringWriter();
        /// <summary>
        /// A new temporary directory per phone, holding the files the server serves.
        /// </summary>
        private readonly string _Data = Directory.CreateTempSubdirectory().FullName;
        private NewsServer _Server;

        /// <summary>
        /// With emptyStore false, whatever an earlier phone saved stays, so a test can relaunch on
        /// its cache.
        /// </summary>
        public TestPhone(string stories = null, bool emptyStore = true) {
            var storage = IsolatedStorageSettings.ApplicationSettings;
            if (emptyStore) {
                foreach (var key in storage.Select(e => e.Key).ToList()) {
                    storage.Remove(key);
                }
            }
            this.Write("stories.json", stories ?? DefaultStories);
            this.Write("MDC_HomeStockIndexes.html", DefaultIndexes);
            // Port 0 lets the system pick a free port; the listener stops again so NewsServer can
            // bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this._Server = new NewsServer(port, this._Data);
            // Web requests go through this proxy, so the app's requests reach the local server.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            DeviceNetworkInformation.IsNetworkAvailable = true;
            MessageBox.Answer = MessageBoxResult.OK;
            // Captured before App is created, so output during start-up lands in Shown.
            Console.SetOut(this._Shown);
            this.App = new App();
            PhoneApplicationService.Current.RaiseLaunching();
        }

        public App App { get; private set; }

        public PhoneApplicationFrame Frame {
            get { return this.App.RootFrame; }
        }

        public string Shown {
            get { return this._Shown.ToString(); }
        }

        /// <summary>
        /// Navigation completes only when the dispatcher runs; the cast throws if another page type
        /// is shown.
        /// </summary>
        public T Open<T>(string uri) where T : PhoneApplicationPage {
            this.Frame.Navigate(new Uri(uri, UriKind.Relative));
            this.Run();
            return (T)this.Frame.Content;
        }

        public void Run() {
            this.Frame.Dispatcher.RunUntilIdle();
        }

        public void Write(string file, string content) {
            File.WriteAllText(Path.Combine(this._Data, file), content);
        }

        public void StopServer() {
            this._Server.Dispose();
        }

        public void Dispose() {
            this._Server.Dispose();
            Console.SetOut(this._Console);
        }

        public static ApplicationBarIconButton Button(PhoneApplicationPage page, int index) {
            return (ApplicationBarIconButton)page.ApplicationBar.Buttons[index];
        }

        /// <summary>The day the server dates a story weekdaysBack weekdays before today.</summary>
        public static DateTime Weekday(int weekdaysBack) {
            // Weekends cost nothing: with today a Monday and weekdaysBack 1, Sunday and Saturday
            // are passed and Friday returned; 0 returns today, even on a weekend.
            var day = DateTime.Today;
            while (weekdaysBack > 0) {
                day = day.AddDays(-1);
                weekdaysBack -= day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday ? 0 : 1;
            }
            return day;
        }

        public static string Feed(params string[] stories) {
            return "[" + string.Join(",", stories) + "]";
        }

        /// <summary>A story of the stand-in server's data, its title 新闻 + id, in paragraphs 第N段.</summary>
        public static string Story(string id, int weekdaysBack, int hour, string priority = "5", string genre = "news",
            string pictures = "{\"icon\":\"i.jpg\"}", bool english = false, int paragraphs = 2) {
            // The separator is the JSON escape, so the parsed body has a CRLF between paragraphs;
            // two paragraphs give the text the details test replaces.
            var body = string.Join("\\r\\n", Enumerable.Range(1, paragraphs).Select(i => "第" + i + "段"));
            // weekdays_back and hour let the server date the story; English fields are added only
            // when english is true, and values go in unescaped.
            return "{\"weekdays_back\":" + weekdaysBack + ",\"hour\":" + hour + ",\"id\":\"" + id + "\",\"cheadline\":\"新闻" + id
                + "\",\"cauthor\":\"王明\",\"cbyline_description\":\"记者\",\"clongleadbody\":\"导语\",\"cshortleadbody\":\"短导语\",\"cbody\":\""
                + body + "\",\"priority\":\"" + priority + "\",\"genre\":\"" + genre + "\",\"show_english\":\"" + (english ? "1" : "0")
                + (english ? "\",\"eheadline\":\"Story " + id + "\",\"eauthor\":\"Ming Wang\",\"ebody\":\"One\\r\\nTwo" : string.Empty)
                + "\",\"story_pic\":" + pictures + "}";
        }

        public static string IndexRow(string name, string percent) {
            // Seven cells with ids HomeIndex00 to HomeIndex06; percent fills the second and third,
            // name the fifth, the rest fixed.
            var cells = new[] { "100.00", percent, percent, "99.00", name, "1", "16:00" };
            return "<tr>" + string.Concat(cells.Select((cell, i) => "<td id='HomeIndex0" + i + "'>" + cell + "</td>")) + "</tr>\n";
        }
    }
}
