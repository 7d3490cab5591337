/*
 * Holds one video's values as string auto-properties. Duration and size need parsing before
 * arithmetic, and no setter notifies.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace QualaRix.Model.Server
{
	public class ServerVideo : BaseModel
	{
		public string album
		{
			get;
			set;
		}

		public string duration
		{
			get;
			set;
		}

		public string title
		{
			get;
			set;
		}

		public string _id
		{
			get;
			set;
		}

		public string _size
		{
			get;
			set;
		}

		public string artist
		{
			get;
			set;
		}

		public string _data
		{
			get;
			set;
		}
	}
}
