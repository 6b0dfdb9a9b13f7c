/*
 * Holds shared UI text for the app.
 */
namespace brimetor {
    public class UIContants {
        /// <summary>
        /// The toast text HomeViewModel shows when nothing is cached and no network is available.
        /// </summary>
        public const string Offline_Message = "没有找到可用的网络, 无法刷新内容";
    }
}
