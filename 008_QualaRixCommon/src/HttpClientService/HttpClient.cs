namespace QualaRix.Common.HttpClientService
{
    /// <summary>
    /// Static form of HttpWebClient.RequestData, as the data services call it.
    /// </summary>
    public static class HttpClient
    {
        public static string RequestData(string url, string postData)
        {
            return new HttpWebClient().RequestData(url, postData);
        }
    }
}
