/*
 * Describes one picture with four string properties whose backing fields start as string.Empty. A
 * fresh instance therefore reads empty text rather than null.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace QualaRix.Model.Server
{
	public class ServerPicture : BaseModel
	{
        private string _id = string.Empty;
        public string id
        {
            get { return this._id; }
            set
            {
                // Each setter stores any value, including null, without raising PropertyChanged.
                // After a null assignment the getter returns null, and bound views are not
                // refreshed.
                this._id = value;
            }
        }

        private string _displayName = string.Empty;
        public string displayName
        {
            get { return this._displayName; }
            set
            {
                this._displayName = value;
            }
        }
 

	    private string _path = string.Empty;
        public string path
        {
            get { return this._path; }
            set
            {
                this._path = value;
            }
        }
 
        private string _size = string.Empty;
        public string size
        {
            get { return this._size; }
            set
            {
                this._size = value;
            }
        }
	}
}
