namespace QualaRix.Model.Server
{
    /// <summary>
    /// 通话记录Model
    /// </summary>
    public class ServerCallHistory : BaseModel
    {
        /// <summary>
        /// Underscored name kept as the property name so it matches the reply field.
        /// </summary>
        public string _id { get; set; }

        /// <summary>
        /// 通话时长
        /// </summary>
        public string duration { get; set; }

        /// <summary>
        /// 是否新记录
        /// </summary>
        public string isNew { get; set; }

        /// <summary>
        /// 联系人昵称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 来电类型
        /// </summary>
        public string numbertype { get; set; }

        /// <summary>
        /// 来电号码
        /// </summary>
        public string number { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public string date { get; set; }

        /// <summary>
        /// 类型（未接，已接）
        /// </summary>
        public string type { get; set; }
    }
}
