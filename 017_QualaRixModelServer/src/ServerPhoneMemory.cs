/*
 * Groups storage and battery readings as unparsed strings. It does not derive from BaseModel, so
 * it offers no change notification.
 */
namespace QualaRix.Model.Server
{
	public class ServerPhoneMemory
	{
		public string totalROM
		{
			get;
			set;
		}

		public string availableROM
		{
			get;
			set;
		}

		public string usedROM
		{
			get;
			set;
		}

		/// <summary>
		/// The first and second SD-card groups repeat the total, available and used trio that the
		/// ROM readings use.
		/// </summary>
		public string totalSDCardMemory
		{
			get;
			set;
		}

		public string availableSDCardMemeory
		{
			get;
			set;
		}

		public string usedSDCardMemory
		{
			get;
			set;
		}

		public string totalSDCard2Memory
		{
			get;
			set;
		}

		public string availableSDCard2Memeory
		{
			get;
			set;
		}

		public string usedSDCard2Memory
		{
			get;
			set;
		}

		public string batteryLevel
		{
			get;
			set;
		}

		public string batteryStatus
		{
			get;
			set;
		}
	}
}
