// Stand-in for the about page of YourLastAboutDialog: it opens on the pivot item that the query's
// SelectedPivotItemIndex names (pivot 3 lists MyApps.Apps) and prints what it shows.
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using WPTools.Controls;
using WPTools.Helpers;

namespace YourLastAboutDialog {
    public class AboutPage : PhoneApplicationPage {
        public int SelectedPivotItemIndex { get; private set; }

        protected override void OnNavigatedTo(NavigationEventArgs e) {
            base.OnNavigatedTo(e);
            this.SelectedPivotItemIndex = NavigationContextHelper.GetQueryValue<int>(this.NavigationContext, "SelectedPivotItemIndex");
            System.Console.WriteLine("about page: pivot " + this.SelectedPivotItemIndex);
            if (this.SelectedPivotItemIndex == 3 && MyApps.Apps != null) {
                foreach (var app in MyApps.Apps) {
                    System.Console.WriteLine("  app: " + app.Name + " - " + app.Description);
                }
            }
        }
    }
}
