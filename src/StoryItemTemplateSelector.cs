/*
 * Chooses a list item template for each story by category and by position within its category. It
 * uses the IndexInCategory numbers that StoryService assigns after sorting.
 */
using System.Windows;
using WPTools.Helpers;

namespace brimetor {
    public class StoryItemTemplateSelector : DataTemplateSelector {
        public DataTemplate FirstHeadline { get; set; }

        public DataTemplate FirstInCategory { get; set; }

        public DataTemplate Normal { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            var model = item as Models.StoryModel;
            if (model != null) {
                // Category 1 always gets the headline template, whatever its position, so this
                // check comes before the first-in-category test.
                if (model.Category == 1) {
                    return this.FirstHeadline;
                }

                if (model.IndexInCategory == 0) {
                    return this.FirstInCategory;
                }
                return this.Normal;
            }

            // Items that are not StoryModel fall back to the base selector.
            return base.SelectTemplate(item, container);
        }
    }
}
