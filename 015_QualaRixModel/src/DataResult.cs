/*
 * Defines two result envelopes for a call: one holds its payload as a string, and the other holds
 * it typed as T. Both carry an integer status code and a message. IsSuccess is true only when the
 * code is 0, so any other value, positive or negative, counts as failure.
 */
namespace QualaRix.Model
{
    /// <summary>
    /// 结果集
    /// </summary>
    public class DataResult
    {
        private int _result;
        private string _msg;
        private string _data;

        /// <summary>
        /// 调用的状态：0 1 (非0，调用后有错误)
        /// </summary>
        public int Result
        {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// 错误信息(出错的时候会返回)
        /// </summary>
        public string Msg
        {
            get { return _msg; }
            set { _msg = value; }
        }

        /// <summary>
        /// 返回结果(没出错的时候会返回)
        /// </summary>
        public string Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess
        {
            // A new instance has Result 0, so IsSuccess reads true until a non-zero code is set.
            get { return Result == 0; }
        }
    }

    /// <summary>
    /// 获取出来的结果集，把原来的Result的Data转换为对象，返回出去
    /// </summary>
    public class DataResult<T>
    {
        private int _result;
        private string _msg;
        /// <summary>
        /// Stays default(T) until set, which is null for a reference type and 0 for a number.
        /// </summary>
        private T _data;

        /// <summary>
        /// 调用的状态：0 1 (非0，调用后有错误)
        /// </summary>
        public int Result
        {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// 错误信息(出错的时候会返回)
        /// </summary>
        public string Msg
        {
            get { return _msg; }
            set { _msg = value; }
        }

        /// <summary>
        /// 返回结果(没出错的时候会返回)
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
            get { return Result == 0; }
        }
    }
}
