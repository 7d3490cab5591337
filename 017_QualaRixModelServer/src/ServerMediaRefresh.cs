/*
 * Holds descriptive text for one media item as string auto-properties. It inherits BaseModel, but
 * no setter raises PropertyChanged, so later changes never reach bound views.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace QualaRix.Model.Server
{
	public class ServerMediaRefresh : BaseModel
	{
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

		public string size
		{
			get;
			set;
		}

		public string artist
		{
			get;
			set;
		}

		public string path
		{
			get;
			set;
		}

		public string album
		{
			get;
			set;
		}

		public string fileFormat
		{
			get;
			set;
		}

		public string state
		{
			get;
			set;
		}
	}
}
