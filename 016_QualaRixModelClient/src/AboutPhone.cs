using QualaRix.Model.Server;

namespace QualaRix.Model.Client
{
    /// <summary>
    /// 基本信息
    /// </summary>
    public class AboutPhone : ServerAboutPhone
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AboutPhone()
        {

        }
    }

}
