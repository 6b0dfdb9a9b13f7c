/*
 * Fetches a page of currency quotes and picks table rows of exactly five cells by regex. It keeps
 * only rows whose name cell is a known currency and adds that currency's Chinese title. The regex
 * and name table are static and shared by every instance, and results keep page order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using System.Collections;

namespace brimetor.Models
{
    public class CurrencyDataService : DataServiceBase<IList<CurrencyModel>>
    {
        protected static Dictionary<string, string> _CurrencyNames = new Dictionary<string, string>(12)
        {
            {"China Renimbi", "人民币"},
            {"Hong Kong Dollar", "港币"},
            {"Australia Dollar", "澳元"},
            {"Euro", "欧元"},
            {"Britain Pound", "英镑"},
            {"Japan Yen", "日元"}
        };
        /// <summary>
        /// Group 2 repeats five times, so its Captures hold the cell texts in order: bid, ask,
        /// name, order, time. Cells must sit back to back with no whitespace between tags, and a
        /// cell's text cannot span a line break.
        /// </summary>
        protected static string regex = @"tr>(<td\sid=\'HomeCurrencies\d{2,3}\'>(.+?)</td>){5}</tr";
        protected static RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace;
        protected static Regex reg = new Regex(regex, options);

       
        protected override string Url
        {
            get
            {
                return "http://cn.wsj.com/MDC_HomeCurrencies.html";
            }
        }

        protected override IList<CurrencyModel> ParseServerData(string html)
        {
            var matches = reg.Matches(html);
            var results = new List<CurrencyModel>(matches.Count);

            for (var i = 0; i < matches.Count; ++i)
            {
                var cols = matches[i].Groups[2];
                var name = cols.Captures[2].Value;

                // Unknown or differently cased names are dropped, so a page with no known rows
                // gives an empty list, not null.
                if (_CurrencyNames.ContainsKey(name))
                {
                    results.Add(new CurrencyModel()
                    {
                        Name = name,
                        Title = _CurrencyNames[name],
                        Bid = cols.Captures[0].Value,
                        Ask = cols.Captures[1].Value,
                        Order = cols.Captures[3].Value,
                        Time = cols.Captures[4].Value
                    });
                }
            }
        
            return results;
        }
    }
}
