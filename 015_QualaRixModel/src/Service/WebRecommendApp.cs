/*
 * Holds one recommended app entry with its topic, image, package and download path. The lower-case
 * property names carry no JsonProperty attributes, so Newtonsoft.Json binds them by name.
 */
using Newtonsoft.Json;

namespace QualaRix.Model.Service
{
    public class WebRecommendApp
    {
        public int id { get; set; }

        public int topic_id { get; set; }

        public string url { get; set; }

        public string title { get; set; }

        public string img { get; set; }

        public int type { get; set; }

        public string pack { get; set; }

        public string softname { get; set; }

        public string softDesc { get; set; }
        
        public string topic_title { get; set; }

        public string editor_recommend { get; set; }

        public string catename { get; set; }

        public string apkDownloadPath { get; set; }
    }
}
