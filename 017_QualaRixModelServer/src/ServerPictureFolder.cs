/*
 * Groups pictures under a bucket path and name. The two strings start empty, but images stays null
 * until it is assigned.
 */
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;

namespace QualaRix.Model.Server
{
	public class ServerPictureFolder : BaseModel
	{
		private string _bucketPath = string.Empty;
        public string bucketPath
		{
			get	{ return this._bucketPath; }
			set
			{
				this._bucketPath = value;
			}
		}

		private string _bucketName = string.Empty;
		public string bucketName
		{
			get	{ return this._bucketName; }
			set
			{
				this._bucketName = value;
			}
		}

		private List<ServerPicture> _images;
		public List<ServerPicture> images
		{
			get { return this._images; }
			set
			{
				// Stores the caller's list reference itself, so later edits to that list show
				// through here. No change notification is raised.
				this._images = value;
			}
		}
	}
}
