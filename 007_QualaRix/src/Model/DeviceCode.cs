/*
 * Holds one device's driver record. DeviceDriver builds the driver folder name and the feedback
 * hash from VID and PID, and downloads the driver archive from DOWNLOADURL. The other fields are
 * carried as plain strings.
 */
namespace QualaRix.Model
{
    /// <summary>
    /// 手机日志代码
    /// </summary>
    public class DeviceCode : BaseModel
    {
        public string VID { get; set; }
        public string PID { get; set; }
        public string BRAND { get; set; }
        public string MODEL { get; set; }
        public string DEVICEID { get; set; }
        public string IMG { get; set; }
        public string DOWNLOADURL { get; set; }
        public string SIZE { get; set; }
        public string CTIME { get; set; }

        public DeviceCode() { }
        /// <summary>
        /// Only vid and pid are required. Every other field defaults to an empty string, and
        /// DownloadDriver reads an empty DOWNLOADURL as no driver to fetch.
        /// </summary>
        public DeviceCode(string vid, string pid, string brand = "", string model = "", string deviceid = "", string img = "", string downloadurl = "", string size = "", string ctime = "")
        {
            this.VID = vid;
            this.PID = pid;
            this.BRAND = brand;
            this.MODEL = model;
            this.DEVICEID = deviceid;
            this.IMG = img;
            this.DOWNLOADURL = downloadurl;
            this.SIZE = size;
            this.CTIME = ctime;
        }
    }
}
