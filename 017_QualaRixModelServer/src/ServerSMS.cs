/*
 * Represents one text message. Body, status, address and read raise PropertyChanged on every
 * assignment, while person raises it only when its value changes. Id, type and date never notify.
 * Body and address start as empty strings, and person starts as null.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;

namespace QualaRix.Model.Server
{
	public class ServerSMS : BaseModel
	{
        public string id { get; set; }

        string _body = String.Empty;
        /// <summary>
        /// 短信内容
        /// </summary>
        public string body {
            get { return _body; }
            // There is no equality guard here, so assigning the same text again still raises an
            // event.
            set
            {
                _body = value;
                RaisePropertyChanged(() => this.body);
            }
        }

        private string _person;

        /// <summary>
        /// 发件人名字
        /// </summary>
        public string person
        {
            get { return _person; }
            set 
            {
                // String != compares by value, so assigning an equal but separate string instance
                // raises nothing.
                if (value != _person)
                {
                    _person = value;
                    RaisePropertyChanged(() => this.person); 
                }
            }
        }


        int _status;
        /// <summary>
        ///  短信发送结果：
        ///  -1：发送失败
        ///  0：发送成功
        /// </summary>
        public int status {
            get { return _status; }
            set 
            { 
                // Raises the event even when the same 0 or -1 is assigned again.
                _status = value;
                RaisePropertyChanged(() => this.status);
            }
        }

        string _address = string.Empty;
        /// <summary>
        /// 号码
        /// </summary>
        public string address
        {
            get { return _address; }
            set 
            { 
                // Every assignment notifies, including null or the same number.
                _address = value;
                RaisePropertyChanged(() => this.address);
            }
        }

        int _read;
        /// <summary>
        ///  短信是否已读
        ///  0：未读
        ///  1：已读
        /// </summary>
        public int read {
            get { return _read; }
            set 
            { 
                // Reassigning 0 or 1 unchanged still raises PropertyChanged.
                _read = value;
                RaisePropertyChanged(() => this.read);
            }
        }

 
 
        /// <summary>
        ///  短信类型:
        ///  0发送失败
        ///  1：接收
        ///  2：发送
        ///  3：草稿
        ///  4：发件箱, 指 信息已完成编辑将发送的信息
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// Like type and id, the date is a plain auto-property, so changing it after binding
        /// reaches no view.
        /// </summary>
        public string date { get; set; }
	}
}
