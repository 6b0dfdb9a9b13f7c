/*
 * The single-story reader model over the shared story list from App.Stories. It tracks the
 * selected index and language, and copies the chosen language's fields into bindable properties
 * with explicit change notifications. Navigation wraps around both ends of the list. Content is
 * split into paragraphs: the first four are shown at once, and the full list is published a moment
 * later from a background worker through the page dispatcher. Initialize or Recover must run
 * before any other member, because the index starts at -1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using WPTools;
using WPTools.Helpers;

namespace brimetor.Models {
    public class StoryDetailViewModel : ViewModelBase {
        private const string StoryIndexKey = "StoryIndexKey";

        private BackgroundWorker _WorkerThread;
        private IList<StoryModel> _Stories;
        private IList<string> _StoryParagraphs;
        private IList<string> _Paragraphs;

        /// <summary>
        /// Reset to Chinese whenever the story changes, and flipped only by ToggleLanguage.
        /// </summary>
        private Languages _SelectedLanguage { get; set; }

        #region bind properties

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public string Author { get; set; }

        public string StoryPicture { get; set; }

        public string Content { get; set; }

        public DateTime PublishedOn { get; set; }

        public Visibility ShowLanguageLabel { get; set; }

        /// <summary>
        /// Names the language a toggle would switch to, not the one shown now.
        /// </summary>
        public string LanguageLabel {
            get {
                return this._SelectedLanguage == Languages.English ? "中文版" : "英文版";
            }
        }

        public StoryModel Story {
            get {
                // Throws until Initialize or Recover has set a valid index.
                return this._Stories[this._SelectedIndex];
            }
        }

        public IList<string> Paragraphs {
            get { return this._Paragraphs; }
            set {
                if (this._Paragraphs == value) {
                    return;
                }

                this._Paragraphs = value;
                this.NotifyPropertyChanged("Paragraphs");
            }
        }

        #endregion bind properties

        public void MoveNext() {
            // Wraps around: with 25 stories, index 24 moves to 0. An empty list would divide by
            // zero.
            this._SelectedIndex = (this._SelectedIndex + 1) % this._Stories.Count;
            this._SelectedLanguage = Languages.Chinese;
            this.UpdateStoryFields();
        }

        public void MovePrev() {
            int count = this._Stories.Count;
            // Adding count keeps the result non-negative: with 25 stories, index 0 becomes (0 - 1
            // + 25) % 25 = 24.
            this._SelectedIndex = (this._SelectedIndex - 1 + count) % count;
            this._SelectedLanguage = Languages.Chinese;
            this.UpdateStoryFields();
        }

        public void Recover() {
            // The index is stored as a string by SaveState and parsed back here. Unlike the other
            // Initialize, this path leaves the language unchanged.
            int index = Convert.ToInt32(StateManager.LoadState<string>(this.CurrentPage, StoryIndexKey));
            this.Initialize(index);
        }

        public void Initialize() {
            // Reads the starting index from the "idx" query value of the navigation.
            int index = NavigationContextHelper.GetQueryValue<int>(this.CurrentPage.NavigationContext, "idx");
            this._SelectedLanguage = Languages.Chinese;
            this.Initialize(index);
        }

        private void Initialize(int storyIndex) {
            // Takes the list from App.Stories, which HomeViewModel.SaveState fills.
            this._Stories = App.Stories;
            this._SelectedIndex = storyIndex;
            this.UpdateStoryFields();
        }

        public void SaveState() {
            StateManager.SaveState(this.CurrentPage, StoryDetailViewModel.StoryIndexKey, this._SelectedIndex.ToString());
        }

        public void ToggleLanguage() {
            this._SelectedLanguage = this._SelectedLanguage == Languages.Chinese ? Languages.English : Languages.Chinese;
            this.UpdateStoryFields();
        }


        private int _SelectedIndex = -1;

        private void UpdateStoryFields() {
            // Most bound properties are plain auto-properties, so this method raises their change
            // events itself after it sets them all.
            var story = this._Stories[this._SelectedIndex];

            this.Title = this._SelectedLanguage == Languages.Chinese ? story.Title : story.EnglishTitle;
            this.Author = this._SelectedLanguage == Languages.Chinese ? story.Author : story.EnglishAuthor;
            this.Subtitle = story.Abstract;

            this.StoryPicture = story.StoryPicture;

            this.PublishedOn = story.PublishedOn;
            this.Content = this._SelectedLanguage == Languages.Chinese ? story.RawContent : story.EnglishContent;

            this.ShowLanguageLabel = story.HasEnglish ? Visibility.Visible : Visibility.Collapsed;

            // Clears the old story's paragraphs until LoadContentAsync builds new ones.
            this.Paragraphs = null;

            this.NotifyPropertyChanged("Title");
            this.NotifyPropertyChanged("Subtitle");
            this.NotifyPropertyChanged("PublishedOn");
            this.NotifyPropertyChanged("Author");
            this.NotifyPropertyChanged("StoryPicture");
            this.NotifyPropertyChanged("Content");
            this.NotifyPropertyChanged("LanguageLabel");
            this.NotifyPropertyChanged("ShowLanguageLabel");

            // Raised explicitly because the setter stays silent when Paragraphs was already null.
            this.NotifyPropertyChanged("Paragraphs");
        }

        private const int PreLoadParagraphCount = 4;
        public void LoadContentAsync() {
            // Needs Content to be set: null content would fail inside the tag-stripping regex.
            this._StoryParagraphs = CreateParagraphs(this.Content);

            // Shows the first four paragraphs at once. With four or fewer, this partial list is
            // already complete and no worker starts.
            this.Paragraphs = this._StoryParagraphs.Take(PreLoadParagraphCount).ToList();
            if (this._StoryParagraphs.Count <= PreLoadParagraphCount) {
                return;
            }

            // A busy earlier worker is asked to cancel before it is replaced with a new one.
            if (this._WorkerThread != null && this._WorkerThread.IsBusy) {
                this._WorkerThread.CancelAsync();
            }

            this._WorkerThread = new BackgroundWorker() {
                WorkerSupportsCancellation = true,
            };
            this._WorkerThread.DoWork += this.LoadContent;
            this._WorkerThread.RunWorkerAsync();
        }

        private void LoadContent(object sender, DoWorkEventArgs e) {
            // The short delay lets the first paragraphs render first. The full list is then set
            // through the page dispatcher because bound properties must change on the UI thread.
            Thread.Sleep(50);

            this.CurrentPage.Dispatcher.BeginInvoke(() => {
                this.Paragraphs = this._StoryParagraphs;
            });
        }

        /// <summary>
        /// Splits on line breaks after tags are stripped and CRLF is normalised to LF, and drops
        /// empty lines. For "a\n\nb": "a" is taken, the empty piece between the two newlines is
        /// skipped, and the remaining "b" is added after the loop.
        /// </summary>
        private IList<string> CreateParagraphs(string storyContent) {
            IList<string> collection = new List<string>();

            string content = storyContent.StripHtmlTags().Replace("\r\n", "\n");
            int startIndex = 0, endIndex = 0, crlflen = 1;
            string paragraph = null;

            while (true) {
                endIndex = content.IndexOf("\n", startIndex);
                if (endIndex < 0) {
                    break;
                }
                paragraph = content.Substring(startIndex, endIndex - startIndex);

                if (!string.IsNullOrEmpty(paragraph)) {
                    collection.Add(paragraph);
                }

                startIndex = endIndex + crlflen;
            }

            if (startIndex < content.Length) {
                collection.Add(content.Substring(startIndex));
            }

            return collection;
        }

    }
}
