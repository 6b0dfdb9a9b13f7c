/*
 * Turns one deserialized StoryData into display fields: trimmed headline, subtitle and author, a
 * stripped body, a local publish time and a category from 1 to 4. The body is split into cached
 * paragraphs, and a one- or two-paragraph preview is taken from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace brimetor.Models
{
    public class StoryViewModel
    {

        /// <summary>
        /// Keys are the category numbers GetCategory returns, written as strings.
        /// </summary>
        public static Dictionary<string, string> GroupNames = new Dictionary<string, string>()
        {
            {"1", "头条新闻"},
            {"2", "全球新闻"},
            {"3", "分析评论"},
            {"4", "专栏特写"}
        };

        public string Id { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Author { get; set; }
        public string RawContent { get; set; }
        public DateTime PublishedOn { get; private set; }

        public int Category {get; set;}

        private IList<string> _Paragraphs;

        public IList<string> Paragraphs
        {
            get
            {
                if (_Paragraphs == null)
                {
                    // Splits on paragraph tags and CRLF and drops empty pieces, so
                    // "<p>A</p>\r\n<p>B</p>" gives ["A","B"]. The result is computed once, so
                    // later RawContent changes are not reflected.
                    _Paragraphs = RawContent.Split(new string[] { "<p>", "</p>", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                }
                return _Paragraphs;
            }
        }

        public IList<string> PreviewParagraphs
        {
            get
            {
                // When the first paragraph is under 180 characters, the second is added. Lengths
                // 120 and 400 give both paragraphs; 200 gives only the first. A body with no
                // paragraphs gives none.
                if (Paragraphs.Count == 0)
                    return Paragraphs;
                if (Paragraphs[0].Length < 180 && Paragraphs.Count > 1)
                {
                    return new string[] { Paragraphs[0], Paragraphs[1] };
                }
                return new string[] { Paragraphs[0] };
            }
        }

        public static StoryViewModel CreateFromStoryData(StoryData data)
        {
            // Subtitle uses the long lead only when the short one is null or empty. PublishedOn is
            // pubdate seconds after the epoch, in local time.
            var result = new StoryViewModel()
            {
                Id = data.id,
                Title = data.cheadline.Trim(),
                Subtitle = string.IsNullOrEmpty(data.cshortleadbody) ?
                            data.clongleadbody.Trim() : data.cshortleadbody.Trim(),
                Author = (data.cbyline_description + data.cauthor).Trim(),
                RawContent = Helpers.StripHtmlTags(data.cbody),
                PublishedOn = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(Convert.ToInt32(data.pubdate)).ToLocalTime(),
                Category = GetCategory(data)
            };

            return result;
        }

        private static int GetCategory(StoryData data)
        {
            // Priority "1" wins over genre. Otherwise "news" is tested before "column" and "lex",
            // case-sensitively, and anything else, including no genre, stays 3.
            var category = 3;
            if(data.priority=="1") 
            {
                category=1;
            }
            else if(!string.IsNullOrEmpty(data.genre))
            {
                if(data.genre.IndexOf("news") > -1)
                {
                    category=2;
                }
                else if(data.genre.IndexOf("column") > -1 || data.genre.IndexOf("lex") > -1)
                {
                    category=4;
                }
            }
            return category;
        }
    }
}
