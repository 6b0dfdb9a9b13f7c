/*
 * A story reader page that shows one story from the shared list and lets the user page through it
 * by flicking, by app-bar buttons or by tapping. Its view model gets the story list on the first
 * navigation, and saves or restores the selected index across navigation. Each story change runs
 * the same sequence: move the index, scroll to the top, play a slide animation, then load the
 * paragraphs. Taps near the top or bottom edge scroll by about a screen, and a double tap returns
 * to the top.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using brimetor.Controls;
using brimetor.Models;
using Microsoft.Phone.Controls;
using UmengSDK;
using WPTools.Controls;
using WPTools.Helpers;

namespace brimetor {
    public partial class DetailsPage : PhoneApplicationPage {
        private StoryDetailViewModel _ViewModel;
        
        // 是否是第一次访问这个页面
        private bool _NewInstance;

        public DetailsPage() {
            this.InitializeComponent();

            this._ViewModel = new StoryDetailViewModel();
            this.DataContext = this._ViewModel;

            this._NewInstance = true;
        }

        /// <summary>
        /// One shared transition object is reused; only its Mode changes between next and previous.
        /// </summary>
        private SlideTransition _SlideTransition = new SlideTransition();

        void GestureListener_Flick(object sender, FlickGestureEventArgs e) {
            if (e.IsHorizontalFlick()) {
                // A negative horizontal velocity is a leftward flick, which means the next story.
                bool isNext = e.HorizontalVelocity < 0;
                this.NextStory(isNext);

                UmengAnalytics.onEvent("turn_page", e.HorizontalVelocity < 0 ? "next" : "prev");
            }
        }

        /// <summary>
        /// Changes the view model first so that the new text is bound before the animation runs,
        /// then loads the paragraphs only after the slide finishes. Each call subscribes a new
        /// Completed handler on the transition it gets.
        /// </summary>
        private void NextStory(bool isNext) {
            if (isNext) {
                this._ViewModel.MoveNext();
            }
            else {
                this._ViewModel.MovePrev();
            }
            // A new story always starts at the top, not at the previous story's scroll position.
            this.ScrollTo(0);

            this._SlideTransition.Mode = isNext ? SlideTransitionMode.SlideLeftFadeIn : SlideTransitionMode.SlideRightFadeIn;

            var storyTransition = _SlideTransition.GetTransition(this.TitlePanel);
            storyTransition.Completed += (object sender, EventArgs e) => {
                storyTransition.Stop();
                this._ViewModel.LoadContentAsync();
            };
            storyTransition.Begin();
        }

        private void ScrollTo(double offset) {
            this.ScrollViewer.ScrollToVerticalOffset(offset);
        }

        private void appbar_next_click(object sender, EventArgs e) {
            this.NextStory(true);
        }

        private void appbar_prev_click(object sender, EventArgs e) {
            this.NextStory(false);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e) {
            base.OnNavigatedTo(e);
            // A page instance that is new but reached by Back, such as after the app was restored,
            // rebuilds from the index saved in OnNavigatedFrom; any other new navigation reads the
            // index from the query string.
            if (this._NewInstance) {
                if (e.NavigationMode != NavigationMode.Back) {
                    this._ViewModel.Initialize();
                }
                else {
                    this._ViewModel.Recover();
                }

                this._ViewModel.LoadContentAsync();
                this._NewInstance = false;
            }

            UmengAnalytics.onPageStart("story_page");
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e) {
            base.OnNavigatedFrom(e);
            // Leaving by Back discards the page, so the index is saved only when the page may be
            // returned to.
            if (e.NavigationMode != NavigationMode.Back) {
                this._ViewModel.SaveState();
            }

            UmengAnalytics.onPageEnd("story_page");
        }

        private void LayoutRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
            Point tapPoint = e.GetPosition(this.LayoutRoot);
            double height = this.LayoutRoot.ActualHeight;
            double y = tapPoint.Y;

            // Only the top and bottom 200-pixel bands react to a tap; the middle does nothing.
            // Scrolling moves by the viewport height minus a 72-pixel overlap: at offset 1000 with
            // a 700 viewport, up goes to 372 and down to 1628.
            if (y < 200) { // araea top, up
                UmengAnalytics.onEvent("tap_page", "up");
                this.ScrollTo(this.ScrollViewer.VerticalOffset - this.ScrollViewer.ViewportHeight + 72);
                return;
            }

            if (y > height - 200) {
                UmengAnalytics.onEvent("tap_page", "down");
                this.ScrollTo(this.ScrollViewer.VerticalOffset + this.ScrollViewer.ViewportHeight - 72);
                return;
            }
        }

        private void LayoutRoot_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e) {
            UmengAnalytics.onEvent("tap_page", "top");
            this.ScrollTo(0);
        }

        private void Language_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
            UmengAnalytics.onEvent("toggle_language");
            // Toggling only swaps the bound fields, so the content must be reloaded to rebuild the
            // paragraphs in the other language.
            this._ViewModel.ToggleLanguage();
            this._ViewModel.LoadContentAsync();
        }

        private void appbar_share_click(object sender, EventArgs e) {
            UmengAnalytics.onEvent("click_share");
            // The share control reads the view model's current Title, which follows the selected
            // language, and the current story's Link.
            PopupCotainer popup = new PopupCotainer(this);
            popup.Show(new SocialShareControl {
                Title = _ViewModel.Title,
                Link =_ViewModel.Story.Link,
            });
        }

    }
}
