namespace QualaRix.Model.Client
{
    /// <summary>
    /// 服务器返回结果
    /// </summary>
    public class ClientResult<T>
    {
        /// <summary>
        /// 返回状态
        /// 0：成功，其他：失败
        /// </summary>
        private int _result;

        /// <summary>
        /// 返回消息
        /// </summary>
        private string _msg;

        /// <summary>
        /// 返回数据
        /// </summary>
        private T _data;

        /// <summary>
        /// 返回状态
        /// 0：成功，其他：失败
        /// </summary>
        public int Result
        {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// 返回消息
        /// </summary>
        public string Msg
        {
            get { return _msg; }
            set { _msg = value; }
        }

        /// <summary>
        /// 返回数据
        /// </summary>
        public T Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess
        {
            // Only 0 means success. Any other code, negative ones included, is a failure whatever
            // Data holds.
            get { return Result == 0; }
        }
    }
}
