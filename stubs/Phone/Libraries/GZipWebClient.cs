// Stand-in for SharpGIS' GZipWebClient: a WebClient that asks for gzip or deflate and undoes it.
using System;
using System.Net;

namespace SharpGIS {
    public class GZipWebClient : WebClient {
        protected override WebRequest GetWebRequest(Uri address) {
            var request = (HttpWebRequest)base.GetWebRequest(address);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            return request;
        }
    }
}
