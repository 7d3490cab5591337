/*
 * Describes one installed application. Most values are plain auto-properties that never notify.
 * The version name and the internal-storage flag raise BaseModel change notification, so bound
 * views refresh when those two are edited.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace QualaRix.Model.Server
{
	public class ServerAppDetail : BaseModel
	{
        public string appName { get; set; }

        public string packageName { get; set; }

        public string lastUpdateTime { get; set; }

        public bool isSystemApp { get; set; }

        public bool moveAble { get; set; }

        public string installLocation { get; set; }

        public int currentVersionCode { get; set; }

        /// <summary>
        /// Raises PropertyChanged only when the new name differs by value, so assigning the same
        /// name twice raises a single event.
        /// </summary>
        private string _currentVersionName;
        public string currentVersionName
        {
            get { return _currentVersionName; }
            set
            {
                if (value != _currentVersionName)
                {
                    _currentVersionName = value;
                    RaisePropertyChanged(() => this.currentVersionName);
                }
            }
        }

        public string size { get; set; }

        /// <summary>
		///  是否保存到了内存
		/// </summary>
		private bool _isInInternal;
        /// <summary>
        /// Uses the same equality guard: setting false to true raises one PropertyChanged, and
        /// setting true again raises none.
        /// </summary>
        public bool isInInternal
        {
            get { return _isInInternal; }
            set
            {
                if (value != _isInInternal)
                {
                    _isInInternal = value;
                    RaisePropertyChanged(() => this.isInInternal);
                }
            }
        }
	}
}
