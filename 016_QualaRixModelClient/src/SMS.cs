using QualaRix.Model.Server;

namespace QualaRix.Model.Client
{
    /// <summary>
    /// Message row with the display fields for threaded views; none of these properties notify.
    /// </summary>
    public class SMS :ServerSMS
    {
        /// <summary>
        /// 短信条数
        /// </summary>
        public int SmsCount { get; set; }

        /// <summary>
        /// 显示数量，如(6/8)
        /// </summary>
        public string ShowCount { get; set; }

        /// <summary>
        /// 是否是最后一条数据
        /// </summary>
        public bool IsLast { get; set; }

        /// <summary>
        /// 是不是自己发的信息
        /// </summary>
        public string HorizontalAlignment { get; set; }

        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsSelect { get; set; }
    }
}
