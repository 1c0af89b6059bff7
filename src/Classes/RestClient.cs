using System.IO;
using System.Net;

namespace TalveRa.CMConfigure.Classes
{
    /// <summary>
    /// HTTP GET requests to a REST endpoint, through the proxy when one is given.
    /// </summary>
    public class RestClient
    {
        private readonly string endpoint;
        private readonly WebProxy proxy;

        public RestClient(string endpoint, WebProxy proxy)
        {
            this.endpoint = endpoint;
            this.proxy = proxy;
        }

        /// <summary>
        /// Returns the body of the response to endpoint + parameters; a failed request throws.
        /// </summary>
        public string MakeRequest(string parameters)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(endpoint + parameters);
            request.Method = "GET";
            if (proxy != null)
                request.Proxy = proxy;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
