/*
 * Unit tests that pin down the app's ordering, categorising, picture fallback, text cleanup,
 * conversion and date-stepping rules. They call the models, services, converters and view models
 * directly with hand-built stories. Tests that touch the settings store or the network run inside
 * a TestPhone, and the service tests write JSON straight into the stories_latest or per-day cache
 * keys before reading it back. Only the last test goes through page navigation.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using brimetor.Models;
using Talnodor.Helpers;
using Xunit;

namespace brimetor.Tests {
    /// <summary>The rules the pages rest on, grouped by the class that holds them.</summary>
    public class RuleTests {
        /// <summary>
        /// A fixed Monday, so one weekday back from it lands on the Friday before, which shows the
        /// weekend skipping.
        /// </summary>
        private static readonly DateTime Monday = new DateTime(2026, 11, 30);

        /// <summary>
        /// Builds one story as the app caches it, with pubdate as a quoted number and a cover
        /// unless pictures is given; values are pasted in unescaped, so they must not hold quotes.
        /// </summary>
        private static string Cached(string id, string priority, string genre, int pubdate, string pictures = "{\"cover\":\"c.jpg\"}") {
            return "{\"id\":\"" + id + "\",\"cheadline\":\"新闻" + id + "\",\"cshortleadbody\":\"短\",\"clongleadbody\":\"长\",\"cauthor\":\"王明\",\"cbody\":\"正文\",\"pubdate\":\""
                + pubdate + "\",\"priority\":\"" + priority + "\",\"genre\":\"" + genre + "\",\"story_pic\":" + pictures + "}";
        }

        [Fact]
        public void StoryServiceSortsByCategoryThenNewestAndNumbersWithinEachCategory() {
            // TestPhone empties the settings store first, so the only cache is the one written
            // below.
            using (new TestPhone()) {
                IsolatedStorageSettings.ApplicationSettings["stories_latest"] = TestPhone.Feed(
                    Cached("old4", "5", "column", 100), Cached("news", "5", "news", 300), Cached("new4", "5", "lex", 200), Cached("top", "1", "news", 50));
                var stories = new StoryService().LoadDataFromLocal();
                // top has priority 1 and a cover, so it leads; within the shared lex/column
                // category new4 (pubdate 200) precedes old4 (100).
                Assert.Equal(new[] { "top", "news", "new4", "old4" }, stories.Select(s => s.Id));
                Assert.Equal(new[] { 0, 1, 2, 3 }, stories.Select(s => s.Index));
                // Index counts over the whole list, while IndexInCategory restarts at each
                // category, so only old4, second of its pair, gets 1.
                Assert.Equal(new[] { 0, 0, 0, 1 }, stories.Select(s => s.IndexInCategory));
            }
        }

        [Fact]
        public void StoryServiceDropsEmptyPictureListsBeforeParsingAndGivesNullForUnparsableData() {
            using (var phone = new TestPhone(TestPhone.Feed(TestPhone.Story("x", 0, 9, pictures: "[]"), TestPhone.Story("y", 0, 8)))) {
                IList<StoryModel> loaded = null;
                // The callback fires only once the dispatcher runs, so loaded stays null until
                // phone.Run.
                new StoryService().LoadDataFromServer(stories => loaded = stories);
                phone.Run();
                Assert.Equal(new[] { "x", "y" }, loaded.Select(s => s.Id));
                Assert.Null(loaded[0].StoryImages);
                // The feed saved to the cache has lost its empty picture list.
                Assert.DoesNotContain("\"story_pic\":[]", (string)IsolatedStorageSettings.ApplicationSettings["stories_latest"]);

                IsolatedStorageSettings.ApplicationSettings["stories_latest"] = TestPhone.Feed(Cached("z", "5", "news", 1, "[]"));
                // Written straight to the cache, an empty picture list makes the whole load return
                // null rather than skip one story, and text that is not JSON does the same.
                Assert.Null(new StoryService().LoadDataFromLocal());
                IsolatedStorageSettings.ApplicationSettings["stories_latest"] = "<html>";
                Assert.Null(new StoryService().LoadDataFromLocal());
            }
        }

        [Fact]
        public void StoryModelCategoriesNeedACoverForTheHeadlineAndFallBackToGenre() {
            var cover = new StoryPicture { Cover = "c.jpg" };
            var iconOnly = new StoryPicture { Icon = "i.jpg" };
            // Priority 1 gives category 1 only with a cover; with just an icon the story falls to
            // its genre, news giving 3, while priority 13 with news gives 2.
            Assert.Equal(1, new StoryModel { Priority = "1", Genre = "feature", StoryImages = cover }.Category);
            Assert.Equal(3, new StoryModel { Priority = "1", Genre = "news", StoryImages = iconOnly }.Category);
            Assert.Equal(2, new StoryModel { Priority = "13", Genre = "news" }.Category);
            Assert.Equal("分析评论", new StoryModel { Priority = "5", Genre = "column" }.CategoryName);
        }

        [Fact]
        public void StoryModelPicturesFallBackInTheirOwnOrders() {
            // Cover prefers Other to Skyline, StoryPicture uses SmallButton when there is no Cover
            // but never Skyline, and Icon uses Skyline when there is no Icon.
            var all = new StoryModel { StoryImages = new StoryPicture { Other = "o", SmallButton = "s", Skyline = "k" } };
            Assert.Equal(new[] { "o", "s", "k" }, new[] { all.Cover, all.StoryPicture, all.Icon });
            var cover = new StoryModel { StoryImages = new StoryPicture { Cover = "c", Icon = "i" } };
            Assert.Equal(new[] { "c", "c", "i" }, new[] { cover.Cover, cover.StoryPicture, cover.Icon });
            var skyline = new StoryModel { StoryImages = new StoryPicture { Skyline = "k" } };
            Assert.Equal(new[] { "k", null, "k" }, new[] { skyline.Cover, skyline.StoryPicture, skyline.Icon });
            // With no StoryImages the properties give null instead of throwing.
            Assert.Null(new StoryModel().Cover);
        }

        [Fact]
        public void StoryViewModelTakesItsFieldsCategoryAndParagraphsFromTheFeed() {
            var story = StoryViewModel.CreateFromStoryData(new StoryData {
                id = "1", cheadline = " 标题 ", cshortleadbody = "", clongleadbody = " 长导语 ", cbyline_description = "记者",
                cauthor = "王明 ", cbody = "<p>第一段</p>\r\n<p>第二段</p><p>第三段</p>", pubdate = "0", priority = "5", genre = "lex"
            });
            // Fields are trimmed, an empty short lead falls back to the long lead, and byline
            // description and author are joined without a space.
            Assert.Equal(new[] { "标题", "长导语", "记者王明" }, new[] { story.Title, story.Subtitle, story.Author });
            Assert.Equal(4, story.Category);
            // Paragraphs split on line breaks after p tags are stripped, so two p blocks on one
            // line merge into one paragraph.
            Assert.Equal(new[] { "第一段", "第二段第三段" }, story.Paragraphs);
            Assert.Equal(2, story.PreviewParagraphs.Count);

            Func<string, string, int> category = (priority, genre) =>
                StoryViewModel.CreateFromStoryData(new StoryData { cheadline = "t", cshortleadbody = "s", cbody = "b", pubdate = "0", priority = priority, genre = genre }).Category;
            // Priority 1 wins over any genre; at priority 5, news gives 2, a missing genre 3, and
            // column 4, like lex above.
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { category("1", "column"), category("5", "news"), category("5", null), category("5", "column") });
        }

        [Fact]
        public void StoryViewModelPreviewAddsTheSecondParagraphOnlyAfterAShortFirst() {
            // At 200 characters the first paragraph is long enough that the preview keeps it
            // alone.
            var longFirst = new string('长', 200) + "\r\n第二段";
            var story = StoryViewModel.CreateFromStoryData(new StoryData { cheadline = "t", cshortleadbody = "s", cbody = longFirst, pubdate = "0" });
            Assert.Single(story.PreviewParagraphs);
            // A body whose paragraphs are all empty once tags are stripped gives no preview.
            Assert.Empty(StoryViewModel.CreateFromStoryData(new StoryData { cheadline = "t", cshortleadbody = "s", cbody = "<p></p>\r\n", pubdate = "0" }).PreviewParagraphs);
        }

        [Fact]
        public void StoryPageDataServiceReadsEachDaysCacheSortedByCategoryThenNewest() {
            using (new TestPhone()) {
                // Each day's cache sits under stories plus that day's token; the priority 1 story
                // leads despite genre x, and column follows both news stories although newest.
                IsolatedStorageSettings.ApplicationSettings["stories" + StoryPageDataService.GetDateToken(Monday)] = TestPhone.Feed(
                    Cached("column", "5", "column", 300), Cached("old", "5", "news", 100), Cached("new", "5", "news", 200), Cached("top", "1", "x", 1));
                var stories = new StoryPageDataService(Monday).LoadDataFromLocal();
                Assert.Equal(new[] { "top", "new", "old", "column" }, stories.Select(s => s.Id));
                // A default-constructed service finds no cache here and returns null.
                Assert.Null(new StoryPageDataService().LoadDataFromLocal());
            }
        }

        [Fact]
        public void BooleanToVisibilityConverterInvertsWithItsParameter() {
            var converter = new BooleanToVisibilityConverter();
            // Null counts as false; a parameter of true, as a bool or the string True, inverts the
            // mapping in both directions.
            Assert.Equal(Visibility.Visible, converter.Convert(true, null, null, null));
            Assert.Equal(Visibility.Collapsed, converter.Convert(null, null, null, null));
            Assert.Equal(Visibility.Collapsed, converter.Convert(true, null, "True", null));
            Assert.Equal(Visibility.Visible, converter.Convert(false, null, "True", null));
            Assert.Equal(true, converter.ConvertBack(Visibility.Visible, null, null, null));
            Assert.Equal(false, converter.ConvertBack(Visibility.Visible, null, true, null));
            Assert.Equal(true, converter.ConvertBack(Visibility.Collapsed, null, true, null));
            Assert.Equal(false, converter.ConvertBack(Visibility.Visible, null, "True", null));
        }

        [Fact]
        public void StoryItemTemplateSelectorPicksHeadlineFirstInCategoryAndNormal() {
            var selector = new StoryItemTemplateSelector { FirstHeadline = new DataTemplate(), FirstInCategory = new DataTemplate(), Normal = new DataTemplate() };
            var cover = new StoryPicture { Cover = "c" };
            // A priority 1 story with a cover gets the headline template even when not first in
            // its category; otherwise IndexInCategory 0 picks FirstInCategory and later ones
            // Normal.
            Assert.Same(selector.FirstHeadline, selector.SelectTemplate(new StoryModel { Priority = "1", StoryImages = cover, IndexInCategory = 1 }, selector));
            Assert.Same(selector.FirstInCategory, selector.SelectTemplate(new StoryModel { Genre = "news", IndexInCategory = 0 }, selector));
            Assert.Same(selector.Normal, selector.SelectTemplate(new StoryModel { Genre = "news", IndexInCategory = 1 }, selector));
            // Anything that is not a StoryModel gets no template.
            Assert.Null(selector.SelectTemplate("not a story", selector));
        }

        [Fact]
        public void ArchiveViewModelStepsOverWeekendsAndOnlyBeforeToday() {
            var model = new ArchiveViewModel { SelectedDate = Monday, Stories = new[] { new StoryModel() } };
            // false steps back to the Friday over the weekend, clears Stories and names the day by
            // month and day; true steps forward again.
            model.NextDay(false);
            Assert.Equal(new DateTime(2026, 11, 27), model.SelectedDate);
            Assert.Empty(model.Stories);
            Assert.Equal("11月27日", model.SelectedDateName);
            model.NextDay(true);
            Assert.Equal(Monday, model.SelectedDate);

            // Weekday(1) is the last weekday before today; stepping forward from it is refused, so
            // the archive never reaches today.
            model.SelectedDate = TestPhone.Weekday(1);
            model.NextDay(true);
            Assert.Equal(TestPhone.Weekday(1), model.SelectedDate);
        }

        [Fact]
        public void MainViewModelStepsOverWeekendsAndReturnsHomeAtToday() {
            var model = new MainViewModel();
            // With no stories, NextStory leaves the index at -1.
            model.NextStory(true);
            Assert.Equal(-1, model.SelectedStoryIndex);
            // Here true steps back in time, the reverse of the archive: from home it goes to the
            // last weekday before today, and false returns to the undated home page.
            model.NextDay(true);
            Assert.Equal(TestPhone.Weekday(1), model.SelectedDate);
            model.NextDay(false);
            Assert.Null(model.SelectedDate);
            Assert.Equal("首页", model.SelectedDateName);

            // From a set date the same weekend skipping applies, and a dated page is named by
            // year, month and day.
            model.SelectedDate = Monday;
            model.NextDay(true);
            Assert.Equal(new DateTime(2026, 11, 27), model.SelectedDate);
            model.NextDay(false);
            Assert.Equal(Monday, model.SelectedDate);
            Assert.Equal("2026年11月30日", model.SelectedDateName);
        }

        [Fact]
        public void StoryDetailParagraphsDropHtmlAndEmptyLines() {
            // JSON-escaped body with an HTML tag, an empty line, a bare LF and a trailing break.
            var body = "<b>一</b>\\r\\n\\r\\n二\\n三\\r\\n";
            using (var phone = new TestPhone(TestPhone.Feed(TestPhone.Story("x", 0, 9).Replace("第1段\\r\\n第2段", body)))) {
                // The home page loads the stories first, so idx=0 on the details page refers to x.
                phone.Open<PanoramaHome>("/PanoramaHome.xaml");
                var page = phone.Open<DetailsPage>("/DetailsPage.xaml?idx=0");
                // Tags and empty lines are dropped, and both CRLF and LF split paragraphs.
                Assert.Equal(new[] { "一", "二", "三" }, ((StoryDetailViewModel)page.DataContext).Paragraphs);
            }
        }
    }
}
