/*
 * Holds the archive page's state: the selected date, that date's stories and a loading flag, each
 * announced through NotifyPropertyChanged for binding. Stories come from local storage first and
 * otherwise from the server, each time through a StoryService built for SelectedDate. NextDay
 * steps the date over weekends and accepts only dates before today, and SaveState copies the list
 * to App.Stories.
 */
using System;
using System.Collections.Generic;
using WPTools;
using WPTools.Helpers;
using Microsoft.Phone.Net.NetworkInformation;

namespace brimetor.Models
{
    public class ArchiveViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as an empty array rather than null, so bindings and SaveState never see null from
        /// this field.
        /// </summary>
        private IList<StoryModel> _Stories = new StoryModel[0];
        public IList<StoryModel> Stories
        {
            get
            {
                return _Stories;
            }
            set
            {
                // Notifies on every set, even when the same list is assigned again.
                _Stories = value;
                NotifyPropertyChanged("Stories");
            }
        }

        private bool _IsLoading = false;
        public bool IsLoading
        {
            get
            {
                return _IsLoading;
            }
            set
            {
                if (_IsLoading != value)
                {
                    _IsLoading = value;
                    NotifyPropertyChanged("IsLoading");
                }
            }
        }

        private DateTime _SelectedDate = DateTime.Today;
        public DateTime SelectedDate
        {
            get
            {
                return _SelectedDate;
            }
            set
            {
                // SelectedDateName is derived from this date, so both change notifications are
                // raised together.
                if (_SelectedDate == value)
                    return;
                _SelectedDate = value;
                NotifyPropertyChanged("SelectedDate");
                NotifyPropertyChanged("SelectedDateName");
            }
        }

        public string SelectedDateName
        {
            get
            {
                // Month and day without leading zeros and without the year.
                return this.SelectedDate.ToString("M月d日");
            }
        }

        /// <summary>
        /// 从服务器加载文章数据
        /// </summary>
        public void LoadStoriesFromServer(Action<WebHelper.WebRequestException> onError = null)
        {
            // Without a network it only shows a toast message. IsLoading stays unchanged and
            // onError is not called.
            if (!DeviceNetworkInformation.IsNetworkAvailable)
            {
                PageMessageHelper.ToastMessage(CurrentPage, "没有找到可用的网络, 无法刷新内容");
                return;
            }
            this.IsLoading = true;
            StoryService service = new StoryService(SelectedDate);
            service.LoadDataFromServer(
                (IList<StoryModel> storylist) =>
                {
                    // A null result keeps the previous list. Success, error and the final callback
                    // are separate, and only the final one clears IsLoading.
                    if (storylist != null)
                        Stories = storylist;
                },
                (WebHelper.WebRequestException error) => {
                    if (onError != null)
                        onError(error);
                },
                () =>
                {
                    this.IsLoading = false;
                }
            );
        }

        
        public bool LoadStoriesFromLocal()
        {
            StoryService service = new StoryService(SelectedDate);
            StoryModel[] items = service.LoadDataFromLocal();
            // Returns false for both a missing and an empty local list, which is what sends
            // ArchivePage on to the server.
            if (items != null && items.Length > 0)
            {
                Stories = items;
                return true;
            }
            return false;
        }
        
        public void NextDay(bool isTomorrow)
        {
            DateTime date = this.SelectedDate;
            // true steps one day later, false one day earlier. The same step repeats past
            // weekends; for example, moving earlier from a Monday skips Sunday and Saturday and
            // lands on Friday.
            int i = isTomorrow ? 1 : -1;
            date = date.AddDays(i);
            while (IsHoliday(date))
            {
                date = date.AddDays(i);
            }
            // Only dates strictly before today are accepted; otherwise nothing changes. Stories is
            // cleared before the date changes, so the old list never shows under the new date.
            if (date < DateTime.Today)
            {
                Stories = new StoryModel[0];
                SelectedDate = date;
                IsLoading = false;
            }
        }

        private bool IsHoliday(DateTime date)
        {
            // Only Saturdays and Sundays count; no other days are skipped.
            bool result = false;
            //周六和周日
            if (date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday)
            {
                result = true;
            }
            return result;
        }

        public void SaveState()
        {
            // Hands the current list to the application-wide Stories before leaving the page.
            App.Stories = this.Stories;
        }
    }
}
