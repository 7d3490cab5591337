/*
 * Maps a phone's storage and battery JSON onto string properties: internal ROM and two SD cards,
 * each with total, available and used, plus battery level and status. Each JsonProperty string
 * fixes the JSON key, so properties can be renamed freely.
 */
using Newtonsoft.Json;

namespace QualaRix.Model.Service
{
    public class ServerPhoneMemory
    {
        [JsonProperty("totalROM")]
        public string TotalROM { get; set; }

        [JsonProperty("availableROM")]
        public string AvailableROM { get; set; }

        [JsonProperty("usedROM")]
        public string UsedROM { get; set; }

        [JsonProperty("totalSDCardMemory")]
        public string TotalSDCardMemory { get; set; }

        /// <summary>
        /// The key keeps the spelling Memeory and must match the incoming JSON exactly, or this
        /// value stays null.
        /// </summary>
        [JsonProperty("availableSDCardMemeory")]
        public string AvailableSDCardMemeory { get; set; }

        [JsonProperty("usedSDCardMemory")]
        public string UsedSDCardMemory { get; set; }

        [JsonProperty("totalSDCard2Memory")]
        public string TotalSDCard2Memory { get; set; }

        [JsonProperty("availableSDCard2Memeory")]
        public string AvailableSDCard2Memeory { get; set; }

        [JsonProperty("usedSDCard2Memory")]
        public string UsedSDCard2Memory { get; set; }

        [JsonProperty("batteryLevel")]
        public string BatteryLevel { get; set; }

        [JsonProperty("batteryStatus")]
        public string BatteryStatus { get; set; }
    }
}
