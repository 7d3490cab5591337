namespace QualaRix.Communicate
{
    /// <summary>
    /// 短信服务端通知客户端返回实体类
    /// </summary>
    public class NotifySms
    {
    }
}
