// Stand-in of the news server and of the two market-data pages. Requests reach it as an HTTP proxy
// (http_proxy, or WebRequest.DefaultWebProxy in tests, points at this machine), whatever host their
// URL names. It serves its data folder:
//   /index.php/jsapi/get_new_story?rows=N           the newest N stories
//   /index.php/jsapi/get_last_publish_story?day=D   the stories of day D (yyyy-M-d); empty body if none
//   /MDC_HomeStockIndexes.html, /MDC_HomeCurrencies.html   the pages as they are in the folder
// stories.json holds the stories in the feed's own field names, each with two fields of its own:
// weekdays_back (0 is the day the server starts, 1 the weekday before, ...) and hour, from which
// the server makes the feed's pubdate. Bodies are gzipped when the client asks for it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace FeedServer {
    public sealed class NewsServer : IDisposable {
        private static readonly JsonSerializerOptions Compact = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private readonly HttpListener _Listener = new HttpListener();
        private readonly string _DataFolder;
        private readonly DateTime _Today = DateTime.Today;

        public NewsServer(int port, string dataFolder) {
            this._DataFolder = dataFolder;
            this._Listener.Prefixes.Add("http://+:" + port + "/");
            this._Listener.Start();
            Task.Run(this.Serve);
        }

        public static void Main(string[] args) {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (new NewsServer(port, Path.Combine(AppContext.BaseDirectory, "data"))) {
                Console.WriteLine("stand-in news server on port " + port);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose() {
            this._Listener.Close();
        }

        private void Serve() {
            while (true) {
                HttpListenerContext context;
                try {
                    context = this._Listener.GetContext();
                }
                catch (Exception) {
                    return;
                }
                try {
                    this.Answer(context);
                }
                catch (Exception e) {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                finally {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context) {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            string body;
            var type = "application/json";
            if (path == "/index.php/jsapi/get_new_story") {
                body = Feed(this.Stories().OrderByDescending(s => s.Key).Take(int.Parse(request.QueryString["rows"])));
            }
            else if (path == "/index.php/jsapi/get_last_publish_story") {
                var day = DateTime.ParseExact(request.QueryString["day"], "yyyy-M-d", CultureInfo.InvariantCulture);
                var stories = this.Stories().Where(s => s.Key.Date == day).ToList();
                body = stories.Count == 0 ? string.Empty : Feed(stories);
            }
            else {
                var file = Path.Combine(this._DataFolder, Path.GetFileName(path));
                if (!path.EndsWith(".html", StringComparison.Ordinal) || !File.Exists(file)) {
                    context.Response.StatusCode = 404;
                    return;
                }
                body = File.ReadAllText(file);
                type = "text/html";
            }

            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = type + "; charset=utf-8";
            if (bytes.Length > 0 && (request.Headers["Accept-Encoding"] ?? string.Empty).Contains("gzip")) {
                var packed = new MemoryStream();
                using (var gzip = new GZipStream(packed, CompressionLevel.Optimal)) {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                bytes = packed.ToArray();
                context.Response.AddHeader("Content-Encoding", "gzip");
            }
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Each story with its publishing time, read anew on every request.</summary>
        private List<KeyValuePair<DateTime, JsonObject>> Stories() {
            var stories = new List<KeyValuePair<DateTime, JsonObject>>();
            foreach (JsonObject entry in JsonNode.Parse(File.ReadAllText(Path.Combine(this._DataFolder, "stories.json"))).AsArray()) {
                var day = this._Today;
                for (var back = (int)entry["weekdays_back"]; back > 0; ) {
                    day = day.AddDays(-1);
                    if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday) {
                        back--;
                    }
                }
                var story = new JsonObject();
                foreach (var field in entry) {
                    if (field.Key != "weekdays_back" && field.Key != "hour") {
                        story[field.Key] = field.Value == null ? null : field.Value.DeepClone();
                    }
                }
                var published = day.AddHours((int)entry["hour"]);
                story["pubdate"] = new DateTimeOffset(published).ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
                stories.Add(new KeyValuePair<DateTime, JsonObject>(published, story));
            }
            return stories;
        }

        private static string Feed(IEnumerable<KeyValuePair<DateTime, JsonObject>> stories) {
            return new JsonArray(stories.Select(s => (JsonNode)s.Value).ToArray()).ToJsonString(Compact);
        }
    }
}
