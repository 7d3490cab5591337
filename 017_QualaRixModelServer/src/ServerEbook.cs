/*
 * Holds descriptive text for one e-book file as plain strings, without BaseModel change
 * notification.
 */
namespace QualaRix.Model.Server
{
	public class ServerEbook
	{
		public string path
		{
			get;
			set;
		}

		public string suffix
		{
			get;
			set;
		}

		public string date_modified
		{
			get;
			set;
		}

		public string name
		{
			get;
			set;
		}

		public string size
		{
			get;
			set;
		}
	}
}
