/*
 * Holds one music track's values as plain strings. Callers must parse duration and size before
 * doing arithmetic, and no setter notifies.
 */
namespace QualaRix.Model.Server
{
	public class ServerMusic : BaseModel
	{
		public string title
		{
			get;
			set;
		}

		public string _size
		{
			get;
			set;
		}

		public string _id
		{
			get;
			set;
		}

		public string _data
		{
			get;
			set;
		}

		public string album
		{
			get;
			set;
		}

		public string artist
		{
			get;
			set;
		}

		public string duration
		{
			get;
			set;
		}
	}
}
