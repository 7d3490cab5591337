using QualaRix.Common;

namespace QualaRix.IService
{
    /// <summary>
    /// Progress display service with one message and an optional custom progress text.
    /// </summary>
    public interface IProgressService
    {
        /// <summary>
        /// 显示progress
        /// </summary>
        /// <param name="message">附加信息</param>
        /// <param name="progressMessage">定制信息</param>
        void Show(string message, string progressMessage = null);

        /// <summary>
        /// 更新定制信息
        /// </summary>
        /// <param name="message">附加信息</param>
        /// <param name="progressMessage">定制信息</param>
        void Update(string message, string progressMessage = null);

        /// <summary>
        /// 关闭progress
        /// </summary>
        void Close();
    }
}
