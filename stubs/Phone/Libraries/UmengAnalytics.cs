// Stand-in for the Umeng analytics client: the analytics service is not reached, so each call does
// nothing.
namespace UmengSDK {
    public static class UmengAnalytics {
        public static void setDebug(bool debug) {
        }

        public static void onLaunching(string appKey) {
        }

        public static void update(string appKey) {
        }

        public static void onActivated(string appKey) {
        }

        public static void onEvent(string eventId) {
        }

        public static void onEvent(string eventId, string label) {
        }

        public static void onPageStart(string pageName) {
        }

        public static void onPageEnd(string pageName) {
        }
    }
}
