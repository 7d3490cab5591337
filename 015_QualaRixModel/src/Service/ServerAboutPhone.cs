/*
 * Holds a phone's storage, screen, hardware, network and system details as strings, each bound by
 * Newtonsoft.Json to a fixed JSON key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace QualaRix.Model.Service
{
    public class ServerAboutPhone
	{
		[JsonProperty("externalStorageDirectory")]
		public string ExternalStorageDirectory { get; set; }

		/// <summary>
		/// ROM values stay strings, so units or formatting in the JSON pass through unparsed.
		/// </summary>
		[JsonProperty("availableROM")]
		public string AvailableROM { get; set; }

		[JsonProperty("screenPixel")]
		public string ScreenPixel { get; set; }

		[JsonProperty("brand")]
		public string Brand { get; set; }

		[JsonProperty("model")]
		public string Model { get; set; }

		/// <summary>
		/// Serialization writes this key exactly as spelled, capital W included, whatever the
		/// property is renamed to.
		/// </summary>
		[JsonProperty("netWorkType")]
		public string NetWorkType { get; set; }

		[JsonProperty("IMEI")]
		public string IMEI { get; set; }

		[JsonProperty("systemVersion")]
		public string SystemVersion { get; set; }

		[JsonProperty("ram")]
		public string Ram { get; set; }

		[JsonProperty("usedROM")]
		public string UsedROM { get; set; }

		[JsonProperty("kernelVersion")]
		public string KernelVersion { get; set; }

		[JsonProperty("processor")]
		public string Processor { get; set; }

		[JsonProperty("netWorkOperator")]
		public string NetWorkOperator { get; set; }

		[JsonProperty("totalROM")]
		public string TotalROM { get; set; }
    }
}
