/*
 * Downloads text over HTTP with a GZip-capable web client and turns it into a T using the
 * subclass's parser. Subclasses supply only Url and ParseServerData, and each LoadDataFromServer
 * call creates its own client.
 */
using System;
using System.Net;
using System.Windows;
using System.IO.IsolatedStorage;
using brimetor.Models;
using SharpGIS;

namespace brimetor.Models
{
    public abstract class DataServiceBase<T>
    {
        protected abstract T ParseServerData(string data);
        protected abstract string Url { get; }

        public void LoadDataFromServer(
            Action <T> onCompleted = null, 
            Action<Exception> onError = null,
            Action onFinal = null
        )
        {
            var webClient = new GZipWebClient();
            webClient.DownloadStringCompleted += delegate(object sender, DownloadStringCompletedEventArgs e)
            {
                try
                {
                    if (e.Error != null)
                    {
                        if (onError != null)
                            onError(e.Error);
                        return;
                    }

                    // If ParseServerData throws, onCompleted is skipped and onError is not called.
                    // Only onFinal runs before the exception leaves the handler.
                    var data = ParseServerData(e.Result);
                    if (onCompleted != null)
                        onCompleted(data);
                }
                finally 
                {
                    if (onFinal != null)
                        onFinal();
                }
                
            };
            webClient.DownloadStringAsync(new Uri(Url));

        }

		
    }
}
