/*
 * Keeps one change handler for each RegisterType in a static dictionary, so every RegisterService
 * instance shares the same table. The first registration for a type wins, and later registrations
 * for that type are silently ignored. A lookup returns null for an unregistered type, and also
 * before anything has been registered at all.
 */
using QualaRix.IService;
using QualaRix.Model.Extension;
using System.Collections.Generic;

namespace QualaRix.Service
{
    /// <summary>
    /// 注册服务类
    /// </summary>
    public class RegisterService : IRegisterService
    {
        private static Dictionary<RegisterType, ChangedEventHandler> _EventHandlers;
        /// <summary>
        /// 缓存对应的事件信息
        /// </summary>
        /// <param name="registerType">RegisterType</param>
        /// <param name="changedEventHandler">对应的事件信息</param>
        public void RegisterContainer(RegisterType registerType, ChangedEventHandler changedEventHandler)
        {
            // The table is created lazily, at the first registration.
            if (_EventHandlers == null)
            {
                _EventHandlers = new Dictionary<RegisterType, ChangedEventHandler>();
            }
            if (!_EventHandlers.ContainsKey(registerType))
            {
                _EventHandlers.Add(registerType, changedEventHandler);
            }
        }

        /// <summary>
        /// 获取对应的事件对象
        /// </summary>
        /// <param name="registerType">RegisterType</param>
        /// <returns>对应的事件对象</returns>
        public ChangedEventHandler ChangedEventContainer(RegisterType registerType)
        {
            if (_EventHandlers != null && _EventHandlers.ContainsKey(registerType))
            {
                return _EventHandlers[registerType];
            }
            return null;
        }
    }
}
