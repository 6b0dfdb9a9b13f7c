/*
 * Defines the entries of the home page's menu list, each with a display name, a Type code and an
 * icon path. The Type strings are the codes that PanoramaHome.Feedback_Tap switches on (for
 * example "4" clears the cache, and "0" falls to its default about page), so a code changed here
 * must change there too.
 */
using System;
using System.Collections.Generic;

namespace brimetor.Models
{
    public class FeedbackItem
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string ImagePath { get; set; }

        /// <summary>
        /// Backed by a fixed-size array, so calling Add or Remove through this IList throws
        /// NotSupportedException. Entries appear in array order.
        /// </summary>
        public static IList<FeedbackItem> Items = new FeedbackItem[] { 
            new FeedbackItem { Name = "往期内容", Type = "6", ImagePath = "/Resources/Date.png" },
            new FeedbackItem { Name = "关于我们", Type = "0", ImagePath = "/Resources/About.png" },
            new FeedbackItem { Name = "清除缓存", Type = "4", ImagePath = "/Resources/Clean.png" }, 
            new FeedbackItem { Name = "为我评分", Type = "2", ImagePath = "/Resources/Rating.png" },
            new FeedbackItem { Name = "意见反馈", Type = "3", ImagePath = "/Resources/Edit.png" },
            new FeedbackItem { Name = "应用推荐", Type = "5", ImagePath = "/Resources/Like.png" }
        };
    }
}
