using System.Collections.Generic;

namespace QualaRix.Model
{
    /// <summary>
    /// 模态对话框参数
    /// </summary>
    public class DialogModel
    {
        /// <summary>
        /// 是否是模态框
        /// </summary>
        public bool IsModal
        {
            // Every member is a plain auto-property with no validation. Ints start at 0, bools at
            // false, and strings and ContentList at null.
            get;
            set;
        }

        /// <summary>
        /// 对话框宽度
        /// </summary>
        public int DialogWidth
        {
            // Width and height are stored as given; zero or negative sizes are not rejected here.
            get;
            set;
        }

        /// <summary>
        /// 对话框高度
        /// </summary>
        public int DialogHeight
        {
            get;
            set;
        }


        /// <summary>
        /// 对话框标题
        /// </summary>
        public string DialogTitle
        {
            get;
            set;
        }

        /// <summary>
        /// 对话框中的标题
        /// </summary>
        public string ContentTitle
        {
            get;
            set;
        }

        /// <summary>
        /// 对话框中提示语句
        /// </summary>
        public string DialogTip
        {
            get;
            set;
        }

        /// <summary>
        /// 对话框中的列表项集合
        /// </summary>
        public IList<string> ContentList
        {
            // ContentList may be null; nothing here creates an empty list.
            get;
            set;
        }

        /// <summary>
        /// 提示框结果树
        /// </summary>
        public string WarningResult
        {
            get;
            set;
        }
        /// <summary>
        /// 倒计时关闭
        /// </summary>
        public string WaitCloseSecond
        {
            // The countdown is kept as text, so callers must parse it before counting down; a
            // non-numeric value is not rejected.
            get;
            set;
        }

        /// <summary>
        /// 倒计时关闭描述语句
        /// </summary>
        public string WaitCloseSecondDesc
        {
            get;
            set;
        }

        /// <summary>
        /// 警觉图标标记
        /// </summary>
        public int WarningIcon
        {
            // DialogMasterForm.WarningResult(string, int) draws the confirm icon for index 1 and
            // the select icon for any other value.
            get;
            set;
        }

        /// <summary>
        /// 确认按钮的文字
        /// </summary>
        public string ConfirmButton
        {
            get;
            set;
        }

        /// <summary>
        /// 取消按钮的文字
        /// </summary>
        public string CancelButton
        {
            get;
            set;
        }

        /// <summary>
        /// 单选按钮组文字
        /// </summary>
        public string RadioButton
        {
            get;
            set;
        }

        /// <summary>
        /// 多选按钮组文字
        /// </summary>
        public string CheckBoxButton
        {
            get;
            set;
        }

        /// <summary>
        /// 进度条
        /// </summary>
        public string ProgressBar
        {
            get;
            set;
        }

        /// <summary>
        /// 设置对话框
        /// </summary>
        public string SettingFrom
        {
            get;
            set;
        }

        /// <summary>
        /// 进度条中GIF播放的起始范围
        /// </summary>
        public int ProgressBarGifBegin
        {
            // No rule ties ProgressBarGifBegin to ProgressBarGifEnd; a begin value above the end
            // value is stored as is.
            get;
            set;
        }


        /// <summary>
        /// 进度条中GIF播放的结束范围
        /// </summary>
        public int ProgressBarGifEnd
        {
            get;
            set;
        }

        /// <summary>
        /// 进度的速度
        /// </summary>
        public int ProgressSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// 意见反馈框
        /// </summary>
        public string Feedback
        {
            // Feedback, AboutUs, PhoneMessage, ConnectFeedback and ProUpgradeInfo share names with
            // the MasterControl HTML builders. The model stores whatever string is assigned,
            // unchanged.
            get;
            set;
        }

        /// <summary>
        /// 关于我们框
        /// </summary>
        public string AboutUs
        {
            get;
            set;
        }

        /// <summary>
        /// 手机信息框
        /// </summary>
        public string PhoneMessage
        {
            get;
            set;
        }

        /// <summary>
        /// 连接反馈框
        /// </summary>
        public string ConnectFeedback
        {
            get;
            set;
        }

        /// <summary>
        /// 程序升级信息框
        /// </summary>
        public string ProUpgradeInfo
        {
            get;
            set;
        }

    }
}
