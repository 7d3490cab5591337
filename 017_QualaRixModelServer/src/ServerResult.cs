/*
 * Wraps a result code, a message and a typed payload. IsSuccess is derived from the code alone.
 */
namespace QualaRix.Model.Server
{
    /// <summary>
    /// ServerResult
    /// </summary>
    public class ServerResult<T>
    {
        /// <summary>
        /// 返回的结果码
        /// </summary>
        private int _result;

        public int result
        {
            get { return this._result; }
            set { this._result = value; }
        }

        /// <summary>
        /// 返回的结果信息
        /// </summary>
        private string _msg;

        public string msg
        {
            get { return this._msg; }
            set { this._msg = value; }
        }

        /// <summary>
        /// 返回的数据
        /// </summary>
        private T _data;

        public T data
        {
            get { return this._data; }
            set { this._data = value; }
        }

        /// <summary>
        ///  判断服务器返回的结果
        /// </summary>
        public bool IsSuccess
        {
            // Only a code of exactly zero counts as success. For example, result 0 yields true,
            // while 1 or -1 yield false whatever msg or data hold.
            get {return 0==this.result;}
        }
    }
}
