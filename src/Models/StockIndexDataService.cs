/*
 * Fetches a page of stock index figures and picks table rows of exactly seven cells by regex. It
 * keeps only rows whose name cell is a known index and adds that index's Chinese title. The regex
 * and name table are static and shared, and results keep page order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using System.Collections;

namespace brimetor.Models
{
    public class StockIndexDataService : DataServiceBase<IList<StockIndexModel>>
    {

        protected static Dictionary<string, string> _IndexNames = new Dictionary<string, string>(12)
        {
            {"Dow Jones Industrial Average", "道琼斯指数"},
            {"Shanghai Composite Index", "上证综指"},
            {"Shenzheng Component index", "深圳成指"},
            {"Hang Seng Index", "恒生指数"},
            {"Shanghai 50 Index", "上证50指数"},
            {"NIKKEI 225 Index", "日经指数"},
            {"NASDAQ Composite Index", "纳斯达克指数"},
            {"S&P 500 Index", "标普500"}
        };
        /// <summary>
        /// Group 2 repeats seven times, so its Captures hold the cells in order: last, change,
        /// percent, close, name, order, time. Cells must be adjacent with no whitespace between
        /// tags, and each must sit on one line.
        /// </summary>
        protected static string regex = @"tr>(<td\sid=\'HomeIndex\d{2,3}\'>(.+?)</td>){7}</tr";
        protected static RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace;
        protected static Regex reg = new Regex(regex, options);


        protected override string Url
        {
            get
            {
                return "http://cn.wsj.com/MDC_HomeStockIndexes.html";
            }
        }

        protected override IList<StockIndexModel> ParseServerData(string html)
        {
            var matches = reg.Matches(html);
            var results = new List<StockIndexModel>(matches.Count);

            for (var i = 0; i < matches.Count; ++i)
            {
                var cols = matches[i].Groups[2];
                var name = cols.Captures[4].Value;

                // Names must match exactly, including case. Unknown rows are dropped, so no match
                // gives an empty list.
                if (_IndexNames.ContainsKey(name))
                {
                    // A percent sign is appended to the percent cell, so "-1.2" becomes "-1.2%",
                    // which StockIndexModel.Color reads.
                    results.Add(new StockIndexModel()
                    {
                        Name = name,
                        Title = _IndexNames[name],
                        Last = cols.Captures[0].Value,
                        Change = cols.Captures[1].Value,
                        Percent = cols.Captures[2].Value + "%",
                        Close = cols.Captures[3].Value,
                        Order = cols.Captures[5].Value,
                        Time = cols.Captures[6].Value
                    });
                }
            }

            return results;
        }
    }
}
