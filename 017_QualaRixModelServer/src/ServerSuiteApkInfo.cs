/*
 * Carries a single integer version code, without any change notification.
 */
namespace QualaRix.Model.Server
{
	public class ServerSuiteApkInfo
	{
		public int versionCode
		{
			get;
			set;
		}
	}
}
