/*
 * Holds a flat set of phone-description values, each kept as an unparsed string with no
 * validation. It does not derive from BaseModel, so nothing here raises change notification and
 * bound views are not told of updates.
 */
namespace QualaRix.Model.Server
{
	public class ServerAboutPhone
	{
		public string externalStorageDirectory
		{
			get;
			set;
		}

		/// <summary>
		/// Storage amounts are text, so callers must parse them before comparing or adding them.
		/// </summary>
		public string availableROM
		{
			get;
			set;
		}

		public string screenPixel
		{
			get;
			set;
		}

		public string brand
		{
			get;
			set;
		}

		public string model
		{
			get;
			set;
		}

		public string netWorkType
		{
			get;
			set;
		}

		public string IMEI
		{
			get;
			set;
		}

		public string systemVersion
		{
			get;
			set;
		}

		public string ram
		{
			get;
			set;
		}

		public string usedROM
		{
			get;
			set;
		}

		public string kernelVersion
		{
			get;
			set;
		}

		public string processor
		{
			get;
			set;
		}

		public string netWorkOperator
		{
			get;
			set;
		}

		public string totalROM
		{
			get;
			set;
		}
	}
}
