/*
 * A titled group of items: MainViewModel.GroupedStories hands the day's stories to MainPage's list
 * as one group per category.
 */
using System.Collections.Generic;

namespace brimetor.Models {
    public class Group<T> : List<T> {
        public Group(string title, IEnumerable<T> items) : base(items) {
            this.Title = title;
        }

        public string Title { get; private set; }
    }
}
