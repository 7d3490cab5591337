/*
 * Carries four plain-string values describing a device. It does not derive from BaseModel and does
 * not notify of changes.
 */
namespace QualaRix.Model.Server
{
   /// <summary>
   ///  驱动信息
   /// </summary>
    public class WebDeviceInfo
    {
        public string phoneModel { get; set; }

        public string phoneBrand { get; set; }

        public string phoneDrivURL { get; set; }

        public string phoneDrivDate { get; set; }
    }
}
