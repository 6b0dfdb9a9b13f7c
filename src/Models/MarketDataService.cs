/*
 * Refreshes the home page's market data through StockIndexDataService, and turns its outcome into
 * the WebHelper codes that HomeViewModel shows: no network, server not reachable, or a page with no
 * index row it knows.
 */
using System;
using System.Collections.Generic;
using Microsoft.Phone.Net.NetworkInformation;
using WPTools.Helpers;

namespace brimetor.Models {
    public class MarketDataService {
        public void RefreshSimpleData(Action<IList<StockIndexModel>> onCompleted, Action<WebHelper.WebRequestException> onError, Action onFinal) {
            if (!DeviceNetworkInformation.IsNetworkAvailable) {
                onError(WebHelper.WebRequestException.NetworkNotConnected);
                onFinal();
                return;
            }

            new StockIndexDataService().LoadDataFromServer(
                items => {
                    if (items.Count > 0) {
                        onCompleted(items);
                    }
                    else {
                        onError(WebHelper.WebRequestException.DataIsNotAvailable);
                    }
                },
                error => {
                    onError(WebHelper.WebRequestException.ServerIsNotAvailable);
                },
                onFinal
            );
        }
    }
}
