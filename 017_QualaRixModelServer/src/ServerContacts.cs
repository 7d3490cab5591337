using QualaRix.Model.Server;
using System.Collections.Generic;

namespace QualaRix.Model.Server
{
    /// <summary>
    /// 联系人Model
    /// </summary>
    public class ServerContacts : BaseModel
    {
        /// <summary>
        /// 联系人-姓
        /// </summary>
        public string familyName { get; set; }

        /// <summary>
        /// 联系人-ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 联系人-名
        /// </summary>
        public string givenName { get; set; }

        /// <summary>
        /// 联系人-电话
        /// </summary>
        public IList<Phone> phone { get; set; }

    }

    /// <summary>
    /// 联系人-电话
    /// </summary>
    public class Phone:BaseModel
    {
        /// <summary>
        /// 电话类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string number { get; set; }

        /// <summary>
        /// 旧电话类型
        /// </summary>
        public string oldType { get; set; }

        /// <summary>
        /// 旧电话
        /// </summary>
        public string oldNumber { get; set; }

    }
}
