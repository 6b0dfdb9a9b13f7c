/*
 * Holds one day's stories for binding and moves between days and stories. RefreshStory and
 * LoadStory get an array through StoryPageDataService for SelectedDate and pass it to
 * FillStoryList. FillStoryList replaces Stories, clears the selection and announces
 * GroupedStories. The selection is kept as an index into Stories, and SelectedStory maps to and
 * from that index by Id. NextDay changes the date and empties the list, so a load must follow it
 * before stories show again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.NetworkInformation;
using Microsoft.Phone.Net.NetworkInformation;
using System.Linq;


namespace brimetor.Models
{
    public class MainViewModel : INotifyPropertyChanged
    {

        public MainViewModel()
        {
            // An empty array rather than null lets GroupedStories, the Id search and NextStory run
            // before any load.
            this.Stories = new StoryViewModel[0];
        }

        /// <summary>
        /// A collection for StoryViewModel objects.
        /// </summary>
        private StoryViewModel[] Stories { get; set; }

        public IEnumerable<Group<StoryViewModel>> GroupedStories
        {
            get
            {
                // Recomputed on every read: stories are grouped by their category text, sorted by
                // that key, and each group is titled through StoryViewModel.GroupNames.
                return from story in Stories
                       group story by story.Category.ToString() into c
                       orderby c.Key
                       select new Group<StoryViewModel>(StoryViewModel.GroupNames[c.Key], c);
            }
        }

        private bool _IsBusy = false;
        public bool IsBusy
        {
            get
            {
                return this._IsBusy;
            }
            set
            {
                if (this._IsBusy == value)
                {
                    return;
                }

                this._IsBusy = value;
                this.NotifyPropertyChanged("IsBusy");
                // IsLoading reads the same field, so its change is announced here as well.
                this.NotifyPropertyChanged("IsLoading");
            }
        }

        public bool IsLoading { get { return this._IsBusy; } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }

        /// <summary>
        /// Sets IsBusy before the request. The completion callback stores the list before it calls
        /// onCompleted, and the last callback clears IsBusy before it calls onFinal.
        /// </summary>
        public void RefreshStory(Action onCompleted = null, Action<Exception> onError = null, Action onFinal = null)
        {
            this.IsBusy = true;
            var dateService = new StoryPageDataService(SelectedDate);
            dateService.LoadDataFromServer(
                storylist =>
                {
                    // Null, for a day with no stories, keeps the current list, as LoadStory does.
                    if (storylist != null)
                        FillStoryList(storylist);
                    if (onCompleted != null)
                        onCompleted();
                },
                error =>
                {
                    if (onError != null)
                        onError(error);
                },
                () =>
                {
                    this.IsBusy = false;
                    if (onFinal != null)
                        onFinal();
                }
                );
        }


        /// <summary>
        /// Returns false and leaves the current list when nothing is stored locally for
        /// SelectedDate; otherwise it replaces the list and returns true.
        /// </summary>
        public bool LoadStory()
        {
            var dateService = new StoryPageDataService(SelectedDate);
            var stories = dateService.LoadDataFromLocal();
            if (stories == null)
                return false;

            FillStoryList(stories);
            return true;
        }

        void FillStoryList(StoryViewModel[] stories)
        {
            this.Stories = stories;
            // Resetting the index keeps it from pointing past the end of the new array, which may
            // be shorter.
            this.SelectedStoryIndex = -1;
            this.NotifyPropertyChanged("GroupedStories");
        }

        int _SelectedStoryIndex = -1;

        public int SelectedStoryIndex
        {
            get { return _SelectedStoryIndex; }
            set
            {
                if (_SelectedStoryIndex == value)
                    return;

                this._SelectedStoryIndex = value;
                this.NotifyPropertyChanged("SelectedStoryIndex");
                this.NotifyPropertyChanged("SelectedStory");
            }
        }

        public StoryViewModel SelectedStory
        {
            get
            {
                if (SelectedStoryIndex < 0)
                    return null;

                // The index is within Stories, because replacing the list resets it.
                return Stories[SelectedStoryIndex];
            }
            set
            {
                if (value == null)
                {
                    SelectedStoryIndex = -1;
                    return;
                }

                // A value with the same Id as the current selection needs no search and raises no
                // events.
                if (SelectedStory != null && value.Id == SelectedStory.Id)
                    return;

                // If no story has the value's Id, the index stays -1 and the selection is cleared.
                var index = -1;
                for (int i = 0, c = Stories.Length; i < c; i++)
                {
                    if (Stories[i].Id == value.Id)
                    {
                        index = i; break;
                    }
                }

                this.SelectedStoryIndex = index;
            }
        }

        /// <summary>
        /// Null means no date is selected: SelectedDateName then shows a fixed label, and NextDay
        /// sets null once it reaches today.
        /// </summary>
        private DateTime? _SelectedDate = null;

        public DateTime? SelectedDate
        {
            get { return _SelectedDate; }
            set
            {
                if (_SelectedDate == value) return;

                this._SelectedDate = value;
                this.NotifyPropertyChanged("SelectedDate");
                // SelectedDateName is derived from this value, so bindings to it must refresh too.
                this.NotifyPropertyChanged("SelectedDateName");
            }
        }

        /// <summary>
        /// 获取 当前选择的日期的显示名称
        /// </summary>
        public string SelectedDateName
        {
            get
            {
                if (SelectedDate == null)
                    return "首页";
                else
                    return SelectedDate.Value.ToString("yyyy年M月d日");
            }
        }

        public void NextDay(bool isBackward)
        {
            // Example: if today is Wednesday and the date is null, stepping backward gives
            // Tuesday, which is before today and is kept. Stepping forward from Tuesday gives
            // Wednesday, which is not before today, so the date returns to null.
            var selectDate = this.SelectedDate ?? DateTime.Today;
            int dayAddValue = isBackward ? -1 : 1;
            selectDate = selectDate.AddDays(dayAddValue);

            // Weekends are skipped in the same direction: stepping backward from Monday passes
            // Sunday and Saturday and lands on Friday.
            while (IsHoliday(selectDate))
                selectDate = selectDate.AddDays(dayAddValue);

            this.SelectedDate = selectDate < DateTime.Today ? (DateTime?)selectDate : null;
            // The old day's stories are dropped here; the caller must load the new date.
            this.FillStoryList(new StoryViewModel[] { });
        }


        private bool IsHoliday(DateTime date)
        {
            bool isHoliday = false;

            // Only Saturday and Sunday count; no other dates are treated as holidays.
            if (date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday)
            {
                isHoliday = true;
            }

            return isHoliday;
        }

        public void NextStory(bool isNext)
        {
            int step = isNext ? 1 : -1;

            var newIndex = this.SelectedStoryIndex + step;
            // Wraps around: stepping back from index 0 lands on the last story, and forward from
            // the last lands on 0. Index -1 stepped forward gives 0. With no stories nothing changes.
            if (Stories.Length == 0)
                return;
            // Adding the length before the modulo keeps the result non-negative: with 5 stories,
            // index 0 stepped back gives (-1 + 5) % 5 = 4.
            App.ViewModel.SelectedStoryIndex = (newIndex + Stories.Length) % Stories.Length;
        }
    }
}
