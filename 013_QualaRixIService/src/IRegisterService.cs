using QualaRix.Model.Extension;

namespace QualaRix.IService
{
    /// <summary>
    /// 回调注册：界面注册处理方法，服务按类型取出并调用
    /// </summary>
    public interface IRegisterService
    {
        void RegisterContainer(RegisterType registerType, ChangedEventHandler changedEventHandler);

        /// <summary>
        /// Returns the handler that RegisterContainer stored for this registerType.
        /// </summary>
        ChangedEventHandler ChangedEventContainer(RegisterType registerType);
    }
}
