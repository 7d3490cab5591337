/*
 * Holds connection state: per instance, whether a phone is connected or pre-connected and the
 * current and feedback PNP devices. DeviceId and CurrentDevice are static, so they are shared by
 * all instances and reachable without one.
 */
using QualaRix.Model;
namespace QualaRix.Common
{
    public class AppContext
    {
        public enum GetDataStatus { None, Running, Completed }

        /// <summary>
        /// 手机是否连接
        /// </summary>
        public bool HasConnected { get; set; } = false;

        public static string DeviceId{ get; set; }

        /// <summary>
        /// 预连接是否成功
        /// </summary>
        public bool PreConnectFlag { get; set; } = false;

        /// <summary>
        /// 当前的设备
        /// </summary>
        public static DeviceCode CurrentDevice { get; set; } = null;

        /// <summary>
        /// 当前移动设备(App必赞推荐)
        /// </summary>
        public PNPInfo CurrentPNP { get; set; } = null;

        /// <summary>
        /// 当前反馈设备
        /// </summary>
        public PNPInfo FeedBackPNP { get; set; } = null;

    }
}
