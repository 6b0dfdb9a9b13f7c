/*
 * Home screen state for two independent feeds: the story list and the stock index list. Stories
 * come first from the local cache on a background worker; only if the cache has nothing does the
 * model fall back to the server, or show an offline toast. Stocks are refreshed from a market
 * service and throttled to once every three minutes. Each feed has its own loading flag, and a
 * combined IsLoading is derived from both. SaveState hands the current stories to App.Stories,
 * which the detail page reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using WPTools;
using WPTools.Helpers;
using WPTools.Services;

namespace brimetor.Models {
    public class HomeViewModel : ViewModelBase {

        private StoryService _StoryService = new StoryService();

        /// <summary>
        /// Holds the worker for the current cache load; LoadStoryAsync reuses it when idle and
        /// replaces it when busy.
        /// </summary>
        private BackgroundWorker _WorkerThread;

        private IList<StockIndexModel> _Stocks;
        private IList<StoryModel> _Stories;

        private bool _IsLoadingStories;
        private bool _IsLoadingStocks;

        /// <summary>
        /// Stays null until the first successful stock refresh, so the first refresh is never
        /// throttled.
        /// </summary>
        private DateTime? _StocksUpdateTime = null;

        #region Bind Collections

        public IList<StockIndexModel> Stocks {
            get { return this._Stocks; }
            set {
                this._Stocks = value;
                this.NotifyPropertyChanged("Stocks");
            }
        }

        public IList<StoryModel> Stories {
            get { return this._Stories; }
            set {
                this._Stories = value;
                this.NotifyPropertyChanged("Stories");
            }
        }

        #endregion Bind Collections

        #region Page State Bind
        public bool IsLoading {
            // Computed from both flags, so each flag's setter must also raise IsLoading for the
            // binding to update.
            get { return this.IsLoadingStories || this.IsLoadingStocks; }
        }

        public bool IsLoadingStories {
            get { return this._IsLoadingStories; }
            set {
                // An unchanged value returns early, so repeated sets raise no notifications.
                if (this._IsLoadingStories == value) {
                    return;
                }
                this._IsLoadingStories = value;
                this.NotifyPropertyChanged("IsLoading");
                this.NotifyPropertyChanged("IsLoadingStories");
            }
        }

        public bool IsLoadingStocks {
            get { return this._IsLoadingStocks; }
            set {
                if (this._IsLoadingStocks == value) {
                    return;
                }
                this._IsLoadingStocks = value;
                this.NotifyPropertyChanged("IsLoading");
                this.NotifyPropertyChanged("IsLoadingStocks");
            }
        }

        public DateTime? StocksUpdateTime {
            get { return this._StocksUpdateTime; }
            set {
                if (this._StocksUpdateTime == value) {
                    return;
                }
                this._StocksUpdateTime = value;

                this.NotifyPropertyChanged("StocksUpdateTime");
            }
        }
        #endregion Page State Bind

        public IList<FeedbackItem> FeedbackItems {
            get {
                return FeedbackItem.Items;
            }
        }

        /// <summary>
        /// 强制加载
        /// </summary>
        public void RefreshStoryAsync() {
            // Always clears the flag in the final callback, whether the download succeeds or
            // fails.
            this.IsLoadingStories = true;
            this._StoryService.LoadDataFromServer(
                storylist => {
                    if (storylist != null) {
                        this.Stories = storylist;
                        return;
                    }

                    // Shown when the success callback gets a null list, using the same message as
                    // the data-not-available error.
                    this.CurrentPage.ToastMessage(WebHelper.GetDefaultErrorMessage(WebHelper.WebRequestException.DataIsNotAvailable));
                },
                error => {
                    this.CurrentPage.ToastMessage(WebHelper.GetDefaultErrorMessage(error));
                },
                () => {
                    this.IsLoadingStories = false;
                }
            );
        }

        /// <summary>
        /// Runs on the worker thread and only reads the cache. It copies a pending cancel into
        /// e.Cancel so that the completed handler can tell a discarded run apart.
        /// </summary>
        public void LoadStoryFromLocal(object sender, DoWorkEventArgs e) {
            e.Result = this._StoryService.LoadDataFromLocal();
            e.Cancel = ((BackgroundWorker)sender).CancellationPending;
        }

        public void LoadStoryFromLocalCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // A cancelled run is checked first because reading Result of a cancelled
            // BackgroundWorker throws.
            if (e.Cancelled) {
                return;
            }

            // The service returns an array, which also matches IList; a null here means nothing
            // usable was cached.
            var storylist = e.Result as IList<StoryModel>;
            if (storylist != null) {
                this.Stories = storylist;
                return;
            }

            // With an empty cache, a network fetch is tried only when a connection is available;
            // otherwise the offline text is shown.
            if (DeviceNetworkInformation.IsNetworkAvailable) {
                this.RefreshStoryAsync();
            }
            else {
                this.CurrentPage.ToastMessage(UIContants.Offline_Message);
            }
        }

        public void LoadStoryAsync() {
            // A busy worker is told to cancel and then dropped, so its completion reports
            // Cancelled and is ignored. A fresh worker then takes over, which keeps an outdated
            // load from overwriting newer stories.
            if (this._WorkerThread != null && this._WorkerThread.IsBusy) {
                this._WorkerThread.CancelAsync();
                this._WorkerThread = null;
            }

            if (this._WorkerThread == null) {
                this._WorkerThread = new BackgroundWorker { WorkerSupportsCancellation = true };
                this._WorkerThread.DoWork += this.LoadStoryFromLocal;
                this._WorkerThread.RunWorkerCompleted += this.LoadStoryFromLocalCompleted;
            }

            this._WorkerThread.RunWorkerAsync();
        }

        public void RefreshStockData() {
            // Skips when the last success is under three minutes old, for example two minutes ago,
            // or when a refresh is still running.
            if ((this._StocksUpdateTime.HasValue && (DateTime.Now - this._StocksUpdateTime.Value) < TimeSpan.FromMinutes(3)) || this.IsLoadingStocks) {
                return;
            }

            this.IsLoadingStocks = true;
            MarketDataService _service = new MarketDataService();

            _service.RefreshSimpleData(
                items => {
                    this.Stocks = items;
                    // The flag is cleared here and again in the final callback; the setter's
                    // equality check makes the second set do nothing.
                    this.IsLoadingStocks = false;
                    this.StocksUpdateTime = DateTime.Now;
                },
                error => {
                    // Each known error type gets its own toast text; any other value gets a
                    // generic one.
                    switch (error) {

                        case WebHelper.WebRequestException.NetworkNotConnected:
                            this.CurrentPage.ToastMessage("手机没有连接到网络, 无法刷新市场行情");
                            break;

                        case WebHelper.WebRequestException.ServerIsNotAvailable:
                            this.CurrentPage.ToastMessage("服务器无法访问, 暂时无法刷新行情");
                            break;
                        case WebHelper.WebRequestException.DataIsNotAvailable:
                            this.CurrentPage.ToastMessage("解析市场行情时出错了, 请稍后再试试");
                            break;
                        default:
                            this.CurrentPage.ToastMessage("刷新市场行情时出现未知错误, 请稍后再试试");
                            break;
                    }
                },
                () => {
                    this.IsLoadingStocks = false;
                }
            );
        }


        public void ClearCache() {
            // Static, so it clears the cache of every service instance, not just this model's one.
            StoryService.ClearStoryCache();
        }

        public void SaveState() {
            App.Stories = this.Stories;
        }
    }
}
