/*
 * Holds the state of a device connection step for display: a dialog object, a quit flag, a status
 * text, and a start and end percentage for a progress bar. It has no logic, and each member is a
 * plain get/set property.
 */
using QualaRix.Model;

namespace QualaRix.Model.Connect
{
    public class ConnectStatus
    {
        /// <summary>
        /// confirm对话框和提示对话框
        /// </summary>
        public object DialogBase
        {
            get;
            set;
        }
        /// <summary>
        /// 是否退出
        /// </summary>
        public bool IsQuit
        {
            get;
            set;
        }

        /// <summary>
        /// 进度条起始百分比
        /// </summary>
        public int BeginPercent
        {
            get;
            set;
        }
        /// <summary>
        /// 进度条终止百分比
        /// </summary>
        public int EndPercent
        {
            get;
            set;
        }

        /// <summary>
        /// 状态描述
        /// </summary>
        public string ConnectStatusDes
        {
            get;
            set;
        }
    }
}
