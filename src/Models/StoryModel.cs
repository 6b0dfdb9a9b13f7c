/*
 * Maps one story record from the news JSON feed onto properties through JsonProperty names. It
 * then derives display values from those raw fields: image URLs picked by fallback order, combined
 * author lines, an abstract, a publish time, and a group number with its name. Author,
 * EnglishAuthor, Abstract, PublishedOn and Category are worked out on first read and cached in
 * private fields, so later changes to the raw fields do not reach them. StoryPicture holds the
 * nested picture object that the image properties read from.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace brimetor.Models
{
    public class StoryModel
    {
        private string _Author;
        private string _EnglishAuthor;
        private string _Abstract;
        /// <summary>
        /// Keyed by the numbers Category returns. CategoryName indexes this dictionary directly, so
        /// every value Category can produce needs an entry here.
        /// </summary>
        private static Dictionary<int, string> GroupNames = new Dictionary<int, string>{
                {1, "封面文章"},
                {2, "编辑荐读"},
                {3, "新闻简报"},
                {4, "分析评论"},
                {5, "专栏特写"}
            };

        [JsonProperty(PropertyName="id")]
        public string Id { get; set; }

        private string _Title = string.Empty;
        [JsonProperty(PropertyName = "cheadline")]
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                // Whitespace is trimmed as the value is stored. Because Trim is called on the
                // incoming value, a null cheadline throws during deserialization instead of being
                // stored.
                _Title = value.Trim();
            }
        }

        private string _eTitle = string.Empty;
        [JsonProperty(PropertyName = "eheadline")]
        public string EnglishTitle
        {
            get
            {
                return _eTitle;
            }
            set
            {
                // Trimmed on set like Title; a null eheadline, sent for a story with no English
                // version, is stored as empty, as is a record without eheadline.
                _eTitle = (value ?? string.Empty).Trim();
            }
        }

        [JsonProperty(PropertyName = "cauthor")]
        public string AuthorName { get; set; }

        [JsonProperty(PropertyName = "eauthor")]
        public string EnglishAuthorName { get; set; }

        [JsonProperty(PropertyName = "cbyline_description")]
        public string Byline_Description { get; set; }

        [JsonProperty(PropertyName = "ebyline_description")]
        public string EnglishByline_Description { get; set; }

        [JsonProperty(PropertyName = "clongleadbody")]
        public string LongLeadBody { get; set; }

        [JsonProperty(PropertyName = "cshortleadbody")]
        public string ShortLeadBody { get; set; }

        [JsonProperty(PropertyName = "pubdate")]
        public string PubDate { get; set; }

        [JsonProperty(PropertyName = "cbody")]
        public string RawContent { get; set; }

        [JsonProperty(PropertyName = "ebody")]
        public string EnglishContent { get; set; }

        [JsonProperty(PropertyName = "priority")]
        public string Priority { get; set; }

        [JsonProperty(PropertyName = "genre")]
        public string Genre { get; set; }

        [JsonProperty(PropertyName = "show_english")]
        public string ShowEnglish { get; set; }

        [JsonProperty(PropertyName = "story_pic")]
        public StoryPicture StoryImages { get; set; }

        public string Link
        {
            get
            {
                // Builds the story's mobile web address by appending Id to a fixed path. A null Id
                // yields just the path prefix.
                return "http://m.brimetor.com/story/" + this.Id;
            }
        }

        public bool HasEnglish
        {
            get
            {
                // Both the English body and the English title must be non-empty. A story that has
                // an ebody but no eheadline therefore reports false.
                return !string.IsNullOrEmpty(EnglishContent) && !string.IsNullOrEmpty(EnglishTitle);
            }
        }

        public string Cover
        {
            get
            {
                // Fallback order is Cover, Other, SmallButton, then Skyline, and the first
                // non-empty URL wins. The result is null when there is no picture object or all
                // four are empty.
                string imgSrc = null;
                if (StoryImages == null)
                    return imgSrc;
                if (!string.IsNullOrEmpty(StoryImages.Cover))
                    imgSrc = StoryImages.Cover;
                else if (!string.IsNullOrEmpty(StoryImages.Other))
                    imgSrc = StoryImages.Other;
                else if (!string.IsNullOrEmpty(StoryImages.SmallButton))
                    imgSrc = StoryImages.SmallButton;
                else if (!string.IsNullOrEmpty(StoryImages.Skyline))
                    imgSrc = StoryImages.Skyline;
                return imgSrc;
            }
        }

        public string Icon
        {
            get
            {
                // Icon uses only the Icon URL and then Skyline. The cover and small-button images
                // are never used here, even when they exist.
                string imgSrc = null;
                if (StoryImages == null)
                    return imgSrc;
                if (!string.IsNullOrEmpty(StoryImages.Icon))
                    imgSrc = StoryImages.Icon;
                else if (!string.IsNullOrEmpty(StoryImages.Skyline))
                    imgSrc = StoryImages.Skyline;
                return imgSrc;
            }
        }

        public string StoryPicture
        {
            get
            {
                // The order differs from Cover: SmallButton, then Other, then Cover. Skyline is
                // never picked, so a story with only a skyline image gives null here.
                string imgSrc = null;
                if (StoryImages == null)
                    return imgSrc;
                if (!string.IsNullOrEmpty(StoryImages.SmallButton))
                    imgSrc = StoryImages.SmallButton;
                else if (!string.IsNullOrEmpty(StoryImages.Other))
                    imgSrc = StoryImages.Other;
                else if (!string.IsNullOrEmpty(StoryImages.Cover))
                    imgSrc = StoryImages.Cover;
                return imgSrc;
            }
        }

        public string Author
        {
            get
            {
                // The description and name are joined with no separator, for example "A " and " B"
                // give "AB". When both are empty the result is an empty string, and since an empty
                // string fails the cache test, it is rebuilt on every read.
                if (string.IsNullOrEmpty(_Author))
                    _Author = string.Format("{0}{1}",
                        string.IsNullOrEmpty(this.Byline_Description) ? string.Empty : this.Byline_Description.Trim(),
                        string.IsNullOrEmpty(this.AuthorName) ? string.Empty : this.AuthorName.Trim());

                return _Author;
            }
        }
        public string EnglishAuthor
        {
            get
            {
                // The two parts are joined with a space. When both are empty the result is a
                // single space, which counts as non-empty, so it is cached and the property never
                // returns an empty string.
                if (string.IsNullOrEmpty(_EnglishAuthor))
                    _EnglishAuthor = string.Format("{0} {1}",
                        string.IsNullOrEmpty(this.EnglishByline_Description) ? string.Empty : this.EnglishByline_Description.Trim(),
                        string.IsNullOrEmpty(this.EnglishAuthorName) ? string.Empty : this.EnglishAuthorName.Trim());

                return _EnglishAuthor;
            }
        }

        public string Abstract
        {
            get
            {
                // LongLeadBody is preferred, and ShortLeadBody is used only when the long lead is
                // null or empty. If both are null, calling Trim on ShortLeadBody throws.
                if (string.IsNullOrEmpty(_Abstract))
                    _Abstract = string.IsNullOrEmpty(this.LongLeadBody) ? this.ShortLeadBody.Trim() : this.LongLeadBody.Trim();

                return _Abstract;
            }
        }

        private DateTime _PublishedOn = DateTime.MinValue;
        public DateTime PublishedOn
        {
            get
            {
                // PubDate holds a numeric timestamp string. Convert.ToInt32 returns 0 for a null
                // string and throws FormatException or OverflowException for text that is not a
                // number or is outside the Int32 range. DateTime.MinValue is the "not yet
                // computed" marker.
                if (_PublishedOn == DateTime.MinValue)
                    _PublishedOn = Helpers.ConvertTimestampToDateTime(Convert.ToInt32(this.PubDate));
                return _PublishedOn;
            }
        }

        private int _Category = -1;
        public int Category
        {
            get
            {
                if (_Category < 0)
                {
                    // The default is group 4, and the first matching rule below wins. For example,
                    // Priority "1" with no usable cover image skips group 1; it then checks 11–13
                    // (no match), then Genre, so a genre of "news" gives 3 and anything else stays
                    // 4.
                    _Category = 4;
                    if (this.Priority == "1" && !string.IsNullOrEmpty(this.Cover))
                        _Category = 1;
                    else if (this.Priority == "11" || this.Priority == "12" || this.Priority == "13")
                        _Category = 2;
                    else if (!string.IsNullOrEmpty(this.Genre) && this.Genre.IndexOf("news") > -1)
                        _Category = 3;
                }
                return _Category;
            }
        }

        public string CategoryName
        {
            get
            {
                // Category only yields 1 to 4, so this lookup always finds a key. Entry 5 in
                // GroupNames is never reached from here.
                return GroupNames[this.Category];
            }
        }

        public int Index { get; set; }

        public int IndexInCategory { get; set; }

    }

    /// <summary>
    /// The nested story_pic object. Each property is an image URL that may be missing, and the
    /// fallback chains in StoryModel skip empty ones.
    /// </summary>
    public class StoryPicture
    {
        [JsonProperty(PropertyName="cover")]
        public string Cover { get; set; }

        [JsonProperty(PropertyName = "icon")]
        public string Icon { get; set; }

        [JsonProperty(PropertyName = "skyline")]
        public string Skyline { get; set; }

        [JsonProperty(PropertyName = "smallbutton")]
        public string SmallButton { get; set; }

        [JsonProperty(PropertyName = "other")]
        public string Other { get; set; }
    }
}
