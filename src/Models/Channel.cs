/*
 * Defines a static array of three channels, each pairing a shown title with a page name string.
 */
using System.Windows;

namespace brimetor.Models
{
    public class Channel
    {
        public static Channel[] Channels = new Channel[]
        {
            new Channel {Title="往期内容", PageName="History"},
            new Channel {Title="专栏文章", PageName="Columns"},
            new Channel {Title="市场行情", PageName="MarketData"}
        };

        public string Title { get; set; }
        public string PageName { get; set; }
    }

}
