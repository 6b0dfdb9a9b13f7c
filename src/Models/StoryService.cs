/*
 * Loads story lists, either the latest stories or one day's stories, from a JSON endpoint, and
 * caches the raw JSON in isolated storage under a key per day. Server JSON is cleaned before
 * parsing, and is cached only when it parses into a non-null array. Parsing sorts stories by
 * category and then by newest first, and numbers each story overall and within its category for
 * the list templates. The server call reports through optional success, error and final callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;
using Newtonsoft.Json;
using WPTools.Helpers;

namespace brimetor.Models {
    public class StoryService {
        protected DateTime? day = null;

        protected string Url {
            get {
                if (day.HasValue) {
                    // The time token changes only once a minute, so the URL differs at most once
                    // per minute within a day.
                    return string.Format("http://m.brimetor.example/index.php/jsapi/get_last_publish_story?day={0}&{1}", GetDateToken(day.Value), GetTimeToken());
                }
                else {
                    return string.Format("http://m.brimetor.example/index.php/jsapi/get_new_story?rows=25&{0}", GetTimeToken());
                }
            }
        }

        internal const string STORAGE_KEY = "stories";

        private IsolatedStorageSettings storage = IsolatedStorageSettings.ApplicationSettings;

        protected string StorageKey {
            get {
                // The key is the "stories" prefix plus either the date token or "_latest", which
                // lets ClearStoryCache find every cached day by prefix.
                return STORAGE_KEY + (day.HasValue ? GetDateToken(day.Value) : "_latest");
            }
        }

        public StoryService() {
            day = null;
        }

        public StoryService(DateTime? day) {
            this.day = day;
        }

        public static string GetTimeToken() {
            // Seconds are fixed at "00": 14:37:52 gives "143700".
            return DateTime.Now.ToString("HHmm00");
        }

        public static string GetDateToken(DateTime date) {
            // The month and day have no zero padding, so this text is what both the URL and the
            // cache key use.
            return date.ToString("yyyy-M-d");
        }

        protected StoryModel[] ParseServerData(string json) {
            if (string.IsNullOrEmpty(json)) {
                return null;
            }

            // 去掉result里空集合对象, 方便反序列化时处理
            json = json.Replace(",\"story_pic\":[]", string.Empty);
            StoryModel[] stories = this.ParseStoryJSONData(json);
            // An array that parses but is empty is still cached, though LoadDataFromServer reports
            // it as an error.
            if (stories != null) {
                this.SaveToLocal(json);
            }

            return stories;
        }

        private void SaveToLocal(string data) {
            // The old entry is removed first because IsolatedStorageSettings.Add throws when the
            // key already exists; Save then writes the change to storage.
            if (this.storage.Contains(StorageKey)) {
                storage.Remove(StorageKey);
            }

            this.storage.Add(StorageKey, data);
            this.storage.Save();
        }

        public StoryModel[] LoadDataFromLocal() {
            StoryModel[] items = null;
            if (storage.Contains(StorageKey)) {
                string data = storage[StorageKey] as string;
                items = ParseStoryJSONData(data);
            }

            return items;
        }

        public void LoadDataFromServer(Action<IList<StoryModel>> onCompleted = null, Action<WebHelper.WebRequestException> onError = null, Action onFinal = null) {
            WebHelper.DownloadUTFStringAsync(
                this.Url,
                json => {
                    StoryModel[] stories = this.ParseServerData(json);
                    // A null result and an empty array are both reported as DataIsNotAvailable, so
                    // onCompleted only ever receives a non-empty list.
                    if (stories == null || stories.Length <= 0) {
                        if (onError != null) {
                            onError(WebHelper.WebRequestException.DataIsNotAvailable);
                        }
                        return;
                    }
                    if (onCompleted != null) {
                        onCompleted(stories);
                    }
                },
                e => {
                    if (onError != null) {
                        onError(e);
                    }
                },
                () => {
                    if (onFinal != null) {
                        onFinal();
                    }
                }
            );
        }

        private StoryModel[] ParseStoryJSONData(string json) {
            StoryModel[] items = null;
            try {
                var stories = JsonConvert.DeserializeObject<IList<StoryModel>>(json);
                // Categories ascend and the newest story comes first within each. The loop below
                // relies on this grouping.
                items = stories
                    .OrderBy(c => c.Category)
                    .ThenByDescending(i => i.PublishedOn)
                    .ToArray();

                int preCategory = -1;
                int indexInCategory = 0;
                // Index is the position in the sorted array. IndexInCategory restarts at 0 on each
                // new category: categories 1, 1, 2 get 0, 1, 0.
                for (int i = 0, len = items.Length; i < len; i++) {
                    var s = items[i];
                    s.Index = i;
                    if (preCategory != s.Category) {
                        indexInCategory = 0;
                        preCategory = s.Category;
                    }
                    else {
                        indexInCategory++;
                    }

                    s.IndexInCategory = indexInCategory;
                }
            }
            catch (Exception) {
                // Any failure gives null, including a JSON null, because OrderBy then throws on
                // the null list.
                items = null;
            }

            return items;
        }

        public static void ClearStoryCache() {
            var storage = IsolatedStorageSettings.ApplicationSettings;
            // The keys are copied into an array first so that the settings are not changed while
            // being enumerated. Every key that starts with the "stories" prefix is removed.
            var keys = storage.Select(i => i.Key).Where(i => i.StartsWith(STORAGE_KEY)).ToArray();
            foreach (var key in keys) {
                storage.Remove(key);
            }
        }
    }
}
