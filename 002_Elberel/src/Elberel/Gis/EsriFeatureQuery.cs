using System.IO;
using System.Net;
using System.Text;

namespace ElbeRel.Gis
{
    /// <summary>HTTP queries of feature services (here only the plain GET that the road-set catalogue uses).</summary>
    public static class EsriFeatureQuery
    {
        /// <summary>GET <paramref name="url"/> and return the body (UTF-8); a failure throws WebException.</summary>
        public static string Fetch(string url, int timeoutMs)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = timeoutMs;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
