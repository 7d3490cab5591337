/*
 * Wraps a server reply as a result code, a message and a payload of type T, with plain backing
 * fields behind each property.
 */
namespace QualaRix.Model.Service
{
    public class ServerResult<T>
    {
        private int _result;
        private string _msg;
        private T _data;

        public int result
        {
            set
            {
                this._result = value;
            }
            get
            {
                return this._result;
            }
        }

        public string msg
        {
            set
            {
                this._msg = value;
            }
            get
            {
                return this._msg;
            }
        }

        public T data
        {
            set
            {
                this._data = value;
            }
            get
            {
                return this._data;
            }
        }

        /// <summary>
        /// Derived rather than stored: true only when result is 0, so 1 or -1 fail; an unset result
        /// is also 0 and reads as success.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return 0 == this.result;
            }
        }
    }
}
