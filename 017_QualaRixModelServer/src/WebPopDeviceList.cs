/*
 * Exposes two public string fields rather than properties, and raises no change notification.
 */
namespace QualaRix.Model.Server
{
    /// <summary>
    /// 机型列表
    /// </summary>
  public  class WebPopDeviceList
    {
      public string listVersion;
      public string listURL;

    }
}
