/*
 * Sends requests through HttpWebRequest and reads the whole answer as one UTF-8 string. GetData
 * and the one-argument RequestData both pass null post data to the two-argument form, which then
 * issues a GET. DownloadFile uses WebClient instead and creates the target folder first.
 */
using System.IO;
using System.Net;
using System.Text;

namespace QualaRix.Common
{
    /// <summary>
    /// Requests to the web backend: a form POST (or a plain GET without post data) answered as
    /// UTF-8 text, and file downloads. WebRequest honours the machine's proxy setting.
    /// </summary>
    public class HttpWebClient
    {
        public string RequestData(string url)
        {
            return RequestData(url, null);
        }

        public string RequestData(string url, string postData)
        {
            // Trimming keeps stray leading or trailing whitespace in a configured URL from
            // breaking WebRequest.Create.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url.Trim());
            // An empty string still counts as post data and sends a POST with a zero-length body;
            // only null gives a GET.
            if (postData != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(postData);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // The length is the UTF-8 byte count, not the character count: one Chinese
                // character adds three bytes.
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            // GetResponse throws a WebException on an error status; nothing here catches it, so
            // the caller receives it.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public string GetData(string url)
        {
            return RequestData(url, null);
        }

        public void DownloadFile(string url, string path)
        {
            string folder = Path.GetDirectoryName(path);
            // GetDirectoryName gives an empty string for a bare file name; then no folder is made
            // and the file lands relative to the current directory.
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(url.Trim(), path);
            }
        }
    }
}
