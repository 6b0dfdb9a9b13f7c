/*
 * Loads the story list for the latest feed or for a given day, and caches the raw JSON in isolated
 * storage under a per-day key. The constructor's day fixes both the URL and the cache key. Server
 * and cached JSON share one parser that sorts by category, then newest first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.IO.IsolatedStorage;
using brimetor.Models;
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;
using System.Linq;
using SharpGIS;

namespace brimetor.Models
{
    public class StoryPageDataService : DataServiceBase<StoryViewModel[]>
    {
        protected DateTime? day = null;
        IsolatedStorageSettings storage = IsolatedStorageSettings.ApplicationSettings;
        string STORAGE_KEY = "stories";
        public StoryPageDataService()
        {
            // default
            day = null;
        }
        public StoryPageDataService(DateTime? day)
        {
            this.day = day;
        }

        protected override string Url
        {
            get
            {
                // A null day asks for the latest 25 stories; the time token makes the query change
                // once a minute.
                return day == null ?
                    "http://m.brimetor.example/index.php/jsapi/get_new_story?rows=25&" + GetTimeToken() :
                    "http://m.brimetor.example/index.php/jsapi/get_last_publish_story?day=" + GetDateToken(day.Value) + "&" + GetTimeToken();
            }
        }
        protected string StorageKey
        {
            get
            {
                // A null day gives "storieslatest"; otherwise the date token is appended, giving
                // one entry per day.
                return STORAGE_KEY + (day == null ? "latest" : GetDateToken(day.Value));
            }
        }
        public static string GetTimeToken()
        {
            // Uses 24-hour time with seconds fixed at zero, so 14:37:52 gives "143700".
            return DateTime.Now.ToString("HHmm00");
        }
        public static string GetDateToken(DateTime date)
        {
            return date.ToString("yyyy-M-d");
        }
        protected override StoryViewModel[] ParseServerData(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;

            var result = ParseStoryJSONData(json);

            // Parsing runs before saving, so JSON that fails to deserialize is never cached. Null
            // or empty input returns null and saves nothing.
            SaveToLocal(json);
            
            return result;
        }

        void SaveToLocal(string data)
        {
            // Add throws on an existing key, so any old entry is removed first. Save writes the
            // settings at once.
            if (storage.Contains(StorageKey))
            {
                storage.Remove(StorageKey);
            }
            storage.Add(StorageKey, data);
            storage.Save();
        }

        public StoryViewModel[] LoadDataFromLocal()
        {
            StoryViewModel[] result = null;
            if (storage.Contains(StorageKey))
            {
                var json = storage[StorageKey] as string;
                result = ParseStoryJSONData(json);
            }
            return result;
        }

        StoryViewModel[] ParseStoryJSONData(string json)
        {
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));
            var serializer = new DataContractJsonSerializer(typeof(IEnumerable<StoryData>));
            var data = (IEnumerable<StoryData>)serializer.ReadObject(stream);

            return data.Select(item => StoryViewModel.CreateFromStoryData(item))
                .OrderBy(c => c.Category)
                .ThenByDescending(i => i.PublishedOn).ToArray();
        }


    }
}
