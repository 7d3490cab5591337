namespace QualaRix.Model.Client
{
    /// <summary>
    /// 设备Code
    /// </summary>
    public class DeviceCode
    {
        /// <summary>
        /// 厂商ID
        /// </summary>
        public string VID { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 厂商
        /// </summary>
        public string BRAND { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        public string MODEL { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public string DEVICEID { get; set; }

        /// <summary>
        /// 图片URL
        /// </summary>
        public string IMG { get; set; }

        /// <summary>
        /// 下载URL
        /// </summary>
        public string DOWNLOADURL { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string SIZE { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CTIME { get; set; }

        #region 构造函数
        /// <summary>
        /// Only vid and pid are required. Every other field defaults to "", so a code built from
        /// vid and pid alone is stored with empty BRAND, MODEL and similar elements.
        /// </summary>
        public DeviceCode(string vid, string pid,string brand="",string model="",string deviceid="",string img="",string downloadurl="",string size="",string ctime="")
        {
            VID = vid;
            PID = pid;
            BRAND = brand;
            MODEL = model;
            DEVICEID = deviceid;
            IMG = img;
            DOWNLOADURL = downloadurl;
            SIZE = size;
            CTIME = ctime;
        }
        #endregion
    }
}
